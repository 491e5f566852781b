/*
 * Reads and writes element text in an XML settings file that is loaded once, at construction. Each
 * setter saves the whole document right after changing one node. The first two constructors
 * swallow load failures and keep an empty document, so a missing or broken file only surfaces on
 * the first lookup.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
namespace SelbeRix.Common
{
    public class Settings
    {
        private XmlDocument _xDoc = new XmlDocument();
        private string _sConfigureFilePath = Application.StartupPath + "\\Settings.xml";

        public Settings()
        {
            try
            {
                _xDoc.Load(_sConfigureFilePath);
            }
            catch
            {
            }
        }

        public Settings(string fileName)
        {
            try
            {
                _sConfigureFilePath = Application.StartupPath + "\\" + fileName;
                _xDoc.Load(_sConfigureFilePath);
            }
            catch
            {
            }
        }

        public Settings(string fileName, bool isLoadFileContent)
        {
            // Reads the given path as UTF-8 and lets open or parse errors propagate. Saves go back
            // to the same path.
            _sConfigureFilePath = fileName;
            FileStream stream = File.Open(fileName, FileMode.Open);
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                _xDoc.LoadXml(reader.ReadToEnd());
            }
            stream.Close();
        }

        public string GetNodeValue(string sNodeName)
        {
            string value = "";
            try
            {
                // "//root//" matches the first element of that name at any depth under a root
                // element. A missing node gives null, and the failing InnerText access is rethrown
                // with the file path and node name.
                value = _xDoc.SelectSingleNode("//root//" + sNodeName).InnerText;
            }
            catch
            {
                throw new Exception("读取配置文件(" + _sConfigureFilePath + ")节点:" + sNodeName + "的值失败!");
            }
            return value;
        }

        public string GetIdNodeValue(string sID, string sNodeName, string sChildNodeName)
        {
            string value = "";
            try
            {
                // Selects the sChildNodeName child of root whose ID equals sID, for example
                // root/Printer[@ID='2']. No match returns an empty string, but a match that lacks
                // the sNodeName child throws.
                XmlNode node = _xDoc.SelectSingleNode("//root/" + sChildNodeName + "[@ID='" + sID + "']");
                if (node != null)
                {
                    value = node.SelectSingleNode(sNodeName).InnerText;
                }
            }
            catch
            {
                throw new Exception("读取配置文件(" + _sConfigureFilePath + ")节点:" + sNodeName + "的值失败!");
            }
            return value;
        }

        public bool SetNodeValue(string sNodeName, string sNodeValue)
        {
            try
            {
                _xDoc.SelectSingleNode("//root//" + sNodeName).InnerText = sNodeValue;
                _xDoc.Save(_sConfigureFilePath);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("设置配置文件(" + _sConfigureFilePath + ")节点:" + sNodeName + "的值失败!\r\n错误信息:" + ex.Message);
            }
        }

        public bool SetIdNodeValue(string sID, string sNodeName, string sNodeValue, string sChildNodeName)
        {
            try
            {
                XmlNode node = _xDoc.SelectSingleNode("//root/" + sChildNodeName + "[@ID='" + sID + "']");
                // A missing ID element or child fails here and is rethrown with the original
                // message appended.
                node.SelectSingleNode(sNodeName).InnerText = sNodeValue;
                _xDoc.Save(_sConfigureFilePath);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("设置配置文件(" + _sConfigureFilePath + ")节点:" + sNodeName + "的值失败!\r\n错误信息:" + ex.Message);
            }
        }
    }
}
