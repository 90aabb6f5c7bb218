namespace Logic.Objects
{
    /// <summary>
    /// Kind of object a search hit refers to; SearchResultObject.ObjectType holds its name.
    /// </summary>
    public enum SearchResultObjectType
    {
        SMS,
        Contact,
        Group
    }
}
