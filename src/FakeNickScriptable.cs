/*
 * Stores a list of nicknames with no duplicates and returns a random one.
 */
using System.Collections.Generic;
using UnityEngine;

public class FakeNickScriptable : ScriptableObject {
    public List<string> NickList = new List<string>();

    public void AddNick(string nick)
    {
        if (!NickList.Contains(nick)) NickList.Add(nick);
    }

    public string GetRandomNick()
    {
        // Range with int bounds excludes the upper bound, so every index can be picked. An empty
        // list makes this throw.
        return NickList[UnityEngine.Random.Range(0, NickList.Count)];
    }
}
