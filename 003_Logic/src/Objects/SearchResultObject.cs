/*
 * Holds one search result as two strings plus an untyped value.
 */
namespace Logic.Objects
{
    public class SearchResultObject
    {
        public string Type        { get; set; }
        public object Value       { get; set; }
        public string ObjectType  { get; set; }
    }
}
