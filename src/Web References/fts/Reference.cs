/*
 * Client proxy for a SOAP file transfer service: the constructor points the inherited Url at an
 * application setting, and SaveDocument sends a byte array, a folder and a filename as one
 * document-style request with no return value.
 */
namespace UploaderConsole.fts {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    [WebServiceBinding(Name="FileTransferServiceSoap", Namespace="http://tempuri.org/")]
    public partial class FileTransferService : SoapHttpClientProtocol {
        
        //die Einstellung trägt noch den ersten Namen des Webverweises (WebReference)
        public FileTransferService() {
            this.Url = global::UploaderConsole.Properties.Settings.Default.UploaderConsole_WebReference_FileTransferService;
        }
        
        [SoapDocumentMethod("http://tempuri.org/SaveDocument", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/")]
        public void SaveDocument([XmlElement(DataType="base64Binary")] byte[] document, string folder, string filename) {
            // Invoke blocks until the server replies, and the argument array must follow the
            // parameter order.
            this.Invoke("SaveDocument", new object[] {document, folder, filename});
        }
    }
}
