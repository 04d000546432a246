// Stand-in (kein echter Server): ersetzt die beiden FileTransfer-Webdienste (FileTransfer.asmx) für Tests und Probeläufe.
// /fts2015/FileTransfer.asmx ist der Dienst 2015, /fts/FileTransfer.asmx der ältere.
// SaveDocument legt die Bytes unter <store>/<2015|alt>/<folder>/<filename> ab;
// GetDestinationServer antwortet true, mit "--destination false" false.
// Start: dotnet run --project stubs/FileTransferServer -- --urls http://127.0.0.1:8765 --store <Ordner> [--destination false]
using System.ServiceModel;
using SoapCore;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddSoapCore();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<FileTransferService>();
var app = builder.Build();
((IApplicationBuilder)app).UseSoapEndpoint<FileTransferService>("/fts2015/FileTransfer.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
((IApplicationBuilder)app).UseSoapEndpoint<FileTransferService>("/fts/FileTransfer.asmx", new SoapEncoderOptions(), SoapSerializer.XmlSerializer);
app.Run();

[ServiceContract(Namespace = "http://tempuri.org/")]
public class FileTransferService(IConfiguration config, IHttpContextAccessor http)
{
    [OperationContract(Action = "http://tempuri.org/GetDestinationServer")]
    public bool GetDestinationServer() => config["destination"] != "false";

    [OperationContract(Action = "http://tempuri.org/SaveDocument")]
    public void SaveDocument(byte[] document, string folder, string filename)
    {
        string dienst = http.HttpContext!.Request.Path.Value!.Contains("2015") ? "2015" : "alt";
        string ordner = Path.Combine(config["store"] ?? "store", dienst, folder ?? "");
        Directory.CreateDirectory(ordner);
        File.WriteAllBytes(Path.Combine(ordner, filename), document);
    }
}
