// Stand-in for the VALRELIO platform's metadata serializer (VALRELIO.Runtime.Metadata.Engine.Serialization): writes
// an object's type, name, full name and alias per culture as XML.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;

using VALRELIO.Runtime.Metadata.Model;

namespace VALRELIO.Runtime.Metadata.Engine.Serialization
{
    public class MetadataSerializer
    {
        public static readonly MetadataSerializer Instance = new MetadataSerializer();

        public string SerializeObject(IRootMetadataObject rootObject)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement(rootObject.ObjectType.ToString());
                writer.WriteAttributeString("Name", rootObject.Name);
                writer.WriteAttributeString("FullName", rootObject.FullName);
                foreach (KeyValuePair<CultureInfo, string> alias in rootObject.Alias)
                {
                    writer.WriteStartElement("Alias");
                    writer.WriteAttributeString("Culture", alias.Key.Name);
                    writer.WriteString(alias.Value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            return builder.ToString();
        }
    }
}
