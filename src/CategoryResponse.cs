/*
 * Data holders that pair one category's details with a list of its items, whatever their element
 * type.
 */
using System.Collections.Generic;

[System.Serializable]
public class Categorized<T>
{
    public CategoryDataClass category;
    public List<T> content;
}

[System.Serializable]
public class CategoryDataClass
{
    public string category_id;
    public string category_name;
    public int parent_id;
    public int contentCount;
}
