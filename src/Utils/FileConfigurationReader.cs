/*
 * Supplies Common.Logging configuration from any XML file by passing its
 * "configuration/<sectionName>" element to the standard section handler.
 */
using System.Xml;
using Common.Logging;
using Common.Logging.Configuration;

namespace Dalnerix.SSO.Client.Utils
{
    internal class FileConfigurationReader : IConfigurationReader
    {
        private readonly string _filePath;

        public FileConfigurationReader(string filePath)
        {
            _filePath = filePath;
        }

        public object GetSection(string sectionName)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            doc.XmlResolver = null;
            // The file is loaded again on every GetSection call.
            doc.Load(_filePath);

            XmlNode settings = doc.SelectSingleNode("configuration/" + sectionName);

            return new ConfigurationSectionHandler().Create(null, null, settings);
        }
    }
}
