/*
 * Names the word categories and pairs each with its word list.
 */
using System.Collections.Generic;

public enum Category { Animals, Countries, Fruits, Sports }

[System.Serializable]
public class CategoryContainer
{
    public Category Category;
    public List<string> WordList;
}
