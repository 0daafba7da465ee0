using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the one save-data object for the game and copies it onto the menu UI. SAVEDATA is static,
/// so every instance and scene sees the same data.
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager INSTANCE;

    public static HammerBlocksData SAVEDATA;

    public Sprite ScoreStarFilled;

    private void Awake()
    {
        // Only the first instance registers itself and clears SAVEDATA. Later instances leave both
        // alone, so data loaded earlier survives a scene reload.
        if (INSTANCE == null)
        {
            INSTANCE = this;
            SAVEDATA = null;
        }
    }

    // Load entire game save file.
    public void LoadGameFile()
    {
        // Get current game file path.
        string currentPath = Application.persistentDataPath + "/HammerBlocksData.dat";
        
        // Check if there's a game file in the persistent data path.
        if (File.Exists(currentPath))
        {
            // If there is a game file, open it.
            FileStream file = File.Open(currentPath, FileMode.Open);

            // Any failure while reading, such as a corrupt or incompatible file, lands in the
            // catch. The catch swaps in fresh defaults and deletes the file, so the progress in
            // that file is lost.
            try
            {
                // Deserialize the game file.
                BinaryFormatter bf = new BinaryFormatter();
                HammerBlocksData data = (HammerBlocksData)bf.Deserialize(file);

                // Pass all data to Save data class.
                SAVEDATA = data;

                // Close the game file.
                file.Close();
            }
            catch (System.Exception)
            {
                // Create new data for data exception.
                SAVEDATA = new HammerBlocksData();
                // The stream is closed before File.Delete because an open handle can make the
                // delete fail.
                file.Close();

                // Delete the file
                File.Delete(currentPath);
            }
        }
        else
        {
            // If there isn't a game file, create a game file and open it.
            FileStream file = File.Create(currentPath);

            // Create new data for new game save files.
            SAVEDATA = new HammerBlocksData();

            // Serialize the game file.
            BinaryFormatter bf = new BinaryFormatter();
            // Writing the defaults at once means the next load finds a file and takes the read
            // path.
            bf.Serialize(file, SAVEDATA);

            // Close the game file.
            file.Close();
        }
    }

    // Save entire game save file.
    public void SaveGameFile()
    {
        // Get current game file path.
        string currentPath = Application.persistentDataPath + "/HammerBlocksData.dat";

        // Open game file.
        FileStream file = File.Create(currentPath);


        // Serialize the game file.
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create truncates any existing file, so this replaces the previous save entirely.
        // LoadGameFile must have run first so SAVEDATA holds data.
        bf.Serialize(file, SAVEDATA);

        // Close the game file.
        file.Close();
    }

    // Initialize loaded data ingame.
    public void InitializeLoadData()
    {
        // Load Blockpedia Entries.
        GameObject blockContent = GameObject.Find("BlockpediaPanel/BlockpediaScrollView/Viewport/Content");

        // Keys and values are parallel lists, and VALUE[i] belongs to KEY[i]. Every listed key is
        // unlocked. A value of 1 means seen, so its NewTag is hidden. Any other value keeps the
        // tag and lights the menu indicator.
        bool hasNotSeenBlock = false;
        for (int i = 0; i < SAVEDATA.BLOCKPEDIADATAKEY.Count; i++)
        {
            // Unlock data
            Transform lockedPanel = blockContent.transform.Find(SAVEDATA.BLOCKPEDIADATAKEY[i] + "/LockedPanel");
            // Transform.Find returns null for a missing child, so a key with no matching entry
            // object throws here.
            lockedPanel.gameObject.SetActive(false);

            if (SAVEDATA.BLOCKPEDIAVALUE[i] == 1)
            {
                // If new tag obj
                Transform newTagObj = blockContent.transform.Find(SAVEDATA.BLOCKPEDIADATAKEY[i] + "/NewTag");
                newTagObj.gameObject.SetActive(false);
            }
            else
            {
                hasNotSeenBlock = true;
            }
        }

        // Unlock new tag indicator
        if (hasNotSeenBlock)
        {
            GameMenuManager.INSTANCE.blockpediaNewTag.SetActive(true);
        }

        // Load Hammerpedia Entries.
        GameObject hammerContent = GameObject.Find("HammerpediaPanel/HammerpediaScrollView/Viewport/Content");

        bool hasNotSeenHammer = false;
        for (int i = 0; i < SAVEDATA.HAMMERPEDIADATAKEY.Count; i++)
        {
            // Unlock data
            Transform lockedPanel = hammerContent.transform.Find(SAVEDATA.HAMMERPEDIADATAKEY[i] + "/LockedPanel");
            lockedPanel.gameObject.SetActive(false);

            if (SAVEDATA.HAMMERPEDIAVALUE[i] == 1)
            {
                // If new tag obj
                Transform newTagObj = hammerContent.transform.Find(SAVEDATA.HAMMERPEDIADATAKEY[i] + "/NewTag");
                newTagObj.gameObject.SetActive(false);
            }
            else
            {
                hasNotSeenHammer = true;
            }
        }

        // Unlock new tag indicator
        if (hasNotSeenHammer)
        {
            GameMenuManager.INSTANCE.hammerpediaNewTag.SetActive(true);
        }

        // Load prologue levels.
        GameObject prologueContent = GameObject.Find("PrologueSelectPanel/LevelScrollView/Viewport/Content");

        // Get total stars.
        int totalStars = prologueContent.transform.childCount * 3;
        int unlockedStars = 0;

        for (int i = 0; i < SAVEDATA.PROLOGUEDATAKEY.Count; i++)
        {
            // Unlock data
            Transform starPanel = prologueContent.transform.Find(SAVEDATA.PROLOGUEDATAKEY[i] + "/StarPanel");

            // Total the amount of stars.
            unlockedStars += SAVEDATA.PROLOGUEDATAVALUE[i];

            // Stars are named Star1, Star2 and so on. A value of 2 fills Star1 and Star2 and
            // leaves Star3 unchanged.
            for (int j = 1; j <= SAVEDATA.PROLOGUEDATAVALUE[i]; j++)
            {
                starPanel.Find("Star" + j).GetComponent<Image>().sprite = ScoreStarFilled;
                starPanel.Find("Star" + j).GetComponent<Image>().color = Color.white;
                starPanel.Find("Star" + j).GetComponent<Outline>().enabled = true;
                starPanel.Find("Star" + j + "/StarGlow").gameObject.SetActive(true);
            }

            // LockedPanel may be absent and is null-checked. NewTag is assumed to exist whenever
            // LockedPanel does.
            Transform lockedPanel = prologueContent.transform.Find(SAVEDATA.PROLOGUEDATAKEY[i] + "/LockedPanel");
            Transform newTagObj = prologueContent.transform.Find(SAVEDATA.PROLOGUEDATAKEY[i] + "/NewTag");

            // Activate prologue level buttons.
            if (lockedPanel != null)
            {
                lockedPanel.gameObject.SetActive(false);
                newTagObj.gameObject.SetActive(false);
            }
        }

        // Prologue panel initializations.
        GameObject progressPanel = GameObject.Find("PrologueSelectPanel/ProgressPanel");

        // Initialize star progress text.
        progressPanel.transform.Find("StarProgressLabel").GetComponent<Text>().text = unlockedStars + " / " + totalStars;

        // Initialize completion percentage.
        string percent = ((int)(((float)unlockedStars / totalStars) * 100f)).ToString() + "%";
        // The int cast truncates, so 29 of 30 stars shows 96%. totalStars counts every Content
        // child as 3 stars, so 10 children give 30.
        progressPanel.transform.Find("CompletionTag/PercentageLabel").GetComponent<Text>().text = percent;

        // Because of the truncation, the string equals "100%" only when every star is earned.
        if (percent == "100%")
        {
            progressPanel.transform.Find("CompletionTag").GetComponent<Image>().color = Color.green;
        }

        // Load next prologue level.
        int count = SAVEDATA.PROLOGUEDATAKEY.Count;
        // Only the last key decides the next unlock. Keys are assumed to be in play order and
        // named "PrologueTutorial" or "PrologueLevel<n>".
        if (count != 0)
        {
            string lastProgress = string.Empty;

            if (SAVEDATA.PROLOGUEDATAKEY[count - 1] == "PrologueTutorial")
            {
                lastProgress = "PrologueLevel1";
            }
            else
            {
                // "PrologueLevel4" parses to 4, so "PrologueLevel5" is unlocked. Any other name
                // makes int.Parse throw FormatException.
                int lastButton = int.Parse(SAVEDATA.PROLOGUEDATAKEY[count - 1].Replace("PrologueLevel", string.Empty));
                lastProgress = "PrologueLevel" + (lastButton + 1);
            }

            // If previous progression is 2 stars and above, then unlock the progression.
            if (SAVEDATA.PROLOGUEDATAVALUE[count - 1] >= 2)
            {
                // The unlocked panel.
                Transform lockedPanel = prologueContent.transform.Find(lastProgress + "/LockedPanel");

                // Unlock the panel.
                if (lockedPanel != null)
                {
                    // After the last level there is no next child, so Find returns null and
                    // nothing changes.
                    lockedPanel.gameObject.SetActive(false);
                }
            }
        }
    }
}
