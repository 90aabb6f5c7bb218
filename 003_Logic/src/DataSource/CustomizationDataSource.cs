/*
 * Builds, at type initialization, the path of OM.xml inside a Customization folder under the
 * application path, using the platform's directory separator.
 */
using System.IO;
using Calvalin.SOLDAFEN.Debug;
using Calvalin.SOLDAFEN;
using Logic.Common;

namespace Logic.DataSource
{
    public class CustomizationDataSource
    {
        private static string OPERATOR_CUSTOMIZATION_FOLDER = GlobalProperties.ApplicationPath + "Customization" + Path.DirectorySeparatorChar;
        private static string OPERATOR_MAPPING_XML_FILE = OPERATOR_CUSTOMIZATION_FOLDER + "OM.xml";
    }
}
