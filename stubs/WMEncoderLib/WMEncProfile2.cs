/*
 * Stand-in for Windows Media Encoder's profile: it reads the profile file, an XML element, and
 * takes the profile's name from its "name" attribute.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace WMEncoderLib
{
    public class WMEncProfile2 : IWMEncProfile2
    {
        private string _name = null;

        /// <summary>
        /// The name read by LoadFromFile.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// Reads the profile file; a backslash in the path separates folders. Throws when the file
        /// is missing or holds no name.
        /// </summary>
        public void LoadFromFile(string path)
        {
            XElement profile = XElement.Load(path.Replace('\\', Path.DirectorySeparatorChar));
            _name = (string)profile.Attribute("name");
            if (String.IsNullOrEmpty(_name))
            {
                throw new InvalidDataException(String.Format("The profile {0} holds no name.", path));
            }
        }
    }
}
