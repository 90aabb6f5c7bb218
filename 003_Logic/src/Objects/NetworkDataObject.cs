/*
 * Plain data holder for one network's availability, name, code and RAT value.
 */
namespace Logic.Objects
{
    public class NetworkDataObject
    {
        public string Availability { get; set; }
        public string Name { get; set; }
        public string NetworkCode { get; set; }
        public int RAT { get; set; }
    }
}
