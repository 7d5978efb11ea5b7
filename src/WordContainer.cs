/*
 * An asset holding word lists by Category. FetchWord picks a random word from the matching list;
 * Random.Range excludes its upper bound, so the index stays within the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WordContainer : ScriptableObject
{
    public List<CategoryContainer> CategoryContainer;

    public string FetchWord(Category category) {
        var container = this.CategoryContainer.Find(x => x.Category == category);
        return container.WordList.ElementAt(UnityEngine.Random.Range(0, container.WordList.Count));
    }
}
