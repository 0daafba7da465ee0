/*
 * Tests that the save manager creates, restores and discards its save file, each in a fresh
 * temporary directory. SaveFile sets up that directory and a new SaveManager and returns the
 * expected save path. Each test then calls LoadGameFile before reading the static SAVEDATA.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaveTests
    {
        static string SaveFile(out SaveManager save)
        {
            // A new GUID per call keeps tests from sharing a save file; format "N" gives 32 hex
            // digits with no dashes.
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // The variable is process-wide and is set before Engine.Reset and the new SaveManager.
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
            Engine.Reset();
            save = new GameObject("SaveManager").AddComponent<SaveManager>();
            return Path.Combine(dir, "HammerBlocksData.dat");
        }

        [Fact]
        public void NoFileMakesANewSaveOnDisk()
        {
            string file = SaveFile(out SaveManager save);
            save.LoadGameFile();
            Assert.True(File.Exists(file));
            Assert.Empty(SaveManager.SAVEDATA.PROLOGUEDATAKEY);
            Assert.Equal(3, SaveManager.SAVEDATA.RETRYCOUNTER);
        }

        [Fact]
        public void SavedFileComesBack()
        {
            SaveFile(out SaveManager save);
            save.LoadGameFile();
            SaveManager.SAVEDATA.PROLOGUEDATAKEY.Add("PrologueLevel1");
            SaveManager.SAVEDATA.PROLOGUEDATAVALUE.Add(2);
            SaveManager.SAVEDATA.RETRYCOUNTER = 1;
            save.SaveGameFile();
            // Clearing the static SAVEDATA means the assertions check what LoadGameFile restores,
            // not the object just edited.
            SaveManager.SAVEDATA = null;
            save.LoadGameFile();
            Assert.Equal("PrologueLevel1", Assert.Single(SaveManager.SAVEDATA.PROLOGUEDATAKEY));
            Assert.Equal(2, SaveManager.SAVEDATA.PROLOGUEDATAVALUE[0]);
            Assert.Equal(1, SaveManager.SAVEDATA.RETRYCOUNTER);
        }

        [Fact]
        public void CorruptFileIsDeletedAndAFreshSaveUsed()
        {
            string file = SaveFile(out SaveManager save);
            // Unreadable content; the load is expected to delete it and fall back to defaults,
            // RETRYCOUNTER 3.
            File.WriteAllText(file, "not a save");
            save.LoadGameFile();
            Assert.False(File.Exists(file));
            Assert.Empty(SaveManager.SAVEDATA.BLOCKPEDIADATAKEY);
            Assert.Equal(3, SaveManager.SAVEDATA.RETRYCOUNTER);
        }
    }
}
