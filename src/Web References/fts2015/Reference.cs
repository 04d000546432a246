/*
 * Client proxy for another version of the same SOAP service that reads its endpoint from its own
 * setting and adds GetDestinationServer, an argument-free call returning a boolean, beside the
 * same SaveDocument upload.
 */
namespace UploaderConsole.fts2015 {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    [WebServiceBinding(Name="FileTransferServiceSoap", Namespace="http://tempuri.org/")]
    public partial class FileTransferService : SoapHttpClientProtocol {
        
        public FileTransferService() {
            // Assigning Url after construction sends all later calls to that address instead.
            this.Url = global::UploaderConsole.Properties.Settings.Default.UploaderConsole_fts2015_FileTransferService;
        }
        
        [SoapDocumentMethod("http://tempuri.org/GetDestinationServer", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/")]
        public bool GetDestinationServer() {
            object[] results = this.Invoke("GetDestinationServer", new object[0]);
            // The first element of results holds the deserialized return value, and the cast
            // unboxes it to bool.
            return ((bool)(results[0]));
        }
        
        [SoapDocumentMethod("http://tempuri.org/SaveDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/")]
        public void SaveDocument([XmlElement(DataType="base64Binary")] byte[] document, string folder, string filename) {
            this.Invoke("SaveDocument", new object[] {document, folder, filename});
        }
    }
}
