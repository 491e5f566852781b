/*
 * Holds one static XmlDocument shared by every caller; ChangeLanguage replaces its content with an
 * XML file read from the startup folder.
 */
using System.Xml;
using System.Data.OleDb;
using System.Windows.Forms;

namespace SelbeRix.Common.Languages
{
    public class Language
    {
        static XmlDocument xmlDocument = new XmlDocument();

        #region 切换语言
        public static void ChangeLanguage(string fileName)
        {
            xmlDocument.Load(Application.StartupPath + "\\" + fileName);                   
        }
        #endregion
    }
}
