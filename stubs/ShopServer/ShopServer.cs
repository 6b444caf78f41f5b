// Stands in for the shop's server (upload/search_json.php and the images it names), which can't be
// had here: an HttpListener on 127.0.0.1 that answers from the files in its data folder.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

public class ShopServer : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly string _dataFolder;


    /// <summary>
    /// Serves dataFolder, or the data copied beside the program when it is null, on a free port.
    /// </summary>
    public ShopServer(string dataFolder)
    {
        _dataFolder = dataFolder ?? Path.Combine(AppContext.BaseDirectory, "ShopServer", "data");

        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        _listener.Prefixes.Add("http://" + Address + "/");
        _listener.Start();
        Task.Run(listen);
    }


    /// <summary>
    /// Host and port, as ShopManager.ServerAddress takes them.
    /// </summary>
    public string Address { get; private set; }


    public void Dispose()
    {
        _listener.Close();
    }


    private void listen()
    {
        while(true)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch(Exception)
            {
                // Closed.
                return;
            }

            answer(context);
        }
    }


    private void answer(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string imagePath = Path.Combine(_dataFolder, "images", Path.GetFileName(request.Url.AbsolutePath));
        byte[] body = new byte[0];

        if(request.Url.AbsolutePath == "/upload/search_json.php")
        {
            body = Encoding.UTF8.GetBytes(search(request).ToJsonString());
        }
        else if(File.Exists(imagePath))
        {
            body = File.ReadAllBytes(imagePath);
        }
        else
        {
            context.Response.StatusCode = 404;
        }

        context.Response.OutputStream.Write(body, 0, body.Length);
        context.Response.Close();
    }


    /// <summary>
    /// "?brand", "?cat" or "?model", then store_id; a model search also takes brand_id,
    /// category_id and face_size, each filtering only when it is not empty. An unknown store has
    /// empty lists.
    /// </summary>
    private JsonObject search(HttpListenerRequest request)
    {
        string kind = request.QueryString.Get(null);
        string name = kind == "brand" ? "BrandInfoList" : kind == "cat" ? "CategoryInfoList" : "ModelInfoList";
        string images = request.Url.Authority + "/upload/images/";

        JsonNode stores = JsonNode.Parse(File.ReadAllText(Path.Combine(_dataFolder, "stores.json")));
        JsonNode store = stores.AsArray().FirstOrDefault(e => (string)e["Store_ID"] == request.QueryString["store_id"]);
        JsonArray entries = (JsonArray)(store?[name]?.DeepClone() ?? new JsonArray());

        foreach(var e in entries.ToArray())
        {
            if(kind == "brand" && (string)e["Brand_LogoDownloadAddress"] != "*")
            {
                // Without http://, which BrandManager adds.
                e["Brand_LogoDownloadAddress"] = images + (string)e["Brand_LogoDownloadAddress"];
            }
            else if(kind == "cat")
            {
                e["Category_IconDownloadAddress"] = "http://" + images + (string)e["Category_IconDownloadAddress"];
            }
            else if(kind == "model" && !(matches(e, "Brand_ID", request.QueryString["brand_id"]) && matches(e, "Category_Id", request.QueryString["category_id"]) && matches(e, "FaceSize", request.QueryString["face_size"])))
            {
                entries.Remove(e);
            }
        }

        return new JsonObject { [name] = entries };
    }


    private static bool matches(JsonNode model, string field, string wanted)
    {
        return string.IsNullOrEmpty(wanted) || (string)model[field] == wanted;
    }
}
