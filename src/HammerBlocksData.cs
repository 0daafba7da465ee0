using System;
using System.Collections.Generic;

// The local save file: encyclopedia entries and level stars as key and value lists (a value of 1
// marks an encyclopedia entry seen; a level's value is its best star count), and the free retries.
[Serializable]
public class HammerBlocksData
{
    public List<string> BLOCKPEDIADATAKEY = new List<string>();
    public List<int> BLOCKPEDIAVALUE = new List<int>();
    public List<string> HAMMERPEDIADATAKEY = new List<string>();
    public List<int> HAMMERPEDIAVALUE = new List<int>();
    public List<string> PROLOGUEDATAKEY = new List<string>();
    public List<int> PROLOGUEDATAVALUE = new List<int>();
    public int RETRYCOUNTER = 3;
}
