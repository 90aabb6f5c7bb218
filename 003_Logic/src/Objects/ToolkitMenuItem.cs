/*
 * Pairs an integer id with a name; neither is validated.
 */
namespace Logic.Objects
{
    public class ToolkitMenuItem
    {
        public int Id        { get; set; }
        public string Name   { get; set; }
    }
}
