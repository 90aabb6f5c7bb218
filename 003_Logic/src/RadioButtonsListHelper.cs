/*
 * Pairs a heading and a text with the GPSCustomization instance, fetched through Instance() on
 * each read of Customization.
 */
namespace Logic
{
    public class RadioButtonsListHelper 
    {
        public string Heading { get; set; }

        public string Text { get; set; }

        public Logic.Customization.GPSCustomization Customization { get { return Logic.Customization.GPSCustomization.Instance(); } }
    }
}
