/*
 * Serializes device token strings as XML: a Devices root holding one Token element per string.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("Devices")]
public class DevicesTokens {
   private List<string> _devicesList;

   public DevicesTokens() {
      Tokens = new List<string>();
   }

   [XmlElement("Token")]
   public List<string> Tokens {
      get { return _devicesList; }
      set { _devicesList = value; }
   }
}
