// Stand-in for the FNA update server, which is not part of this repository: it publishes a game folder
// as manifesto.json plus arquivos/{sha256} and serves them over HTTP on 127.0.0.1, for the launcher and its tests.
//   dotnet run --project stubs -- PASTA_DO_JOGO VERSAO PORTA [--launcher EXE VERSAO] [--vitrine VITRINE.json]
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace FNALauncher.Stubs
{
    public static class Servidor
    {
        public static void Main(string[] args)
        {
            int l = Array.IndexOf(args, "--launcher"), v = Array.IndexOf(args, "--vitrine");
            string saida = Path.Combine(Path.GetTempPath(), "fna-servidor-" + args[2]);
            Publicar(args[0], args[1], saida, l >= 0 ? args[l + 1] : null, l >= 0 ? args[l + 2] : null, v >= 0 ? args[v + 1] : null);
            Servir(saida, int.Parse(args[2]));
            Console.WriteLine("Servindo " + saida + " em http://127.0.0.1:" + args[2] + "/ (Ctrl+C para parar)");
            Thread.Sleep(Timeout.Infinite);
        }

        // Escreve saida/manifesto.json e cada conteúdo distinto uma vez em saida/arquivos/{sha256}.
        public static void Publicar(string jogo, string versao, string saida, string launcher, string versaoLauncher, string vitrine)
        {
            Directory.CreateDirectory(Path.Combine(saida, "arquivos"));
            var arquivos = new JsonArray();
            foreach (string f in Directory.GetFiles(jogo, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
            {
                JsonObject a = Guardar(f, saida);
                a["caminho"] = Path.GetRelativePath(jogo, f).Replace('\\', '/');
                arquivos.Add(a);
            }
            var manifesto = new JsonObject
            {
                ["versao"] = versao,
                ["data"] = DateTime.UtcNow.ToString("yyyy-MM-dd"),
                ["executavel"] = "FNA.exe",
                ["arquivos"] = arquivos,
            };
            if (launcher != null)
            {
                JsonObject info = Guardar(launcher, saida);
                info["versao"] = versaoLauncher;
                manifesto["launcher"] = info;
            }
            if (vitrine != null) manifesto["vitrine"] = JsonNode.Parse(File.ReadAllText(vitrine));
            File.WriteAllText(Path.Combine(saida, "manifesto.json"), manifesto.ToJsonString());
        }

        // Guarda o conteúdo em gzip quando fica menor (baixar = tamanho comprimido), senão como está (baixar = 0).
        private static JsonObject Guardar(string arquivo, string saida)
        {
            string sha;
            using (var f = File.OpenRead(arquivo)) sha = Convert.ToHexStringLower(SHA256.HashData(f));
            string destino = Path.Combine(saida, "arquivos", sha);
            using (var f = File.OpenRead(arquivo))
            using (var gz = new GZipStream(File.Create(destino), CompressionLevel.Optimal))
                f.CopyTo(gz);
            long tamanho = new FileInfo(arquivo).Length, baixar = new FileInfo(destino).Length;
            if (baixar >= tamanho)
            {
                File.Copy(arquivo, destino, true);
                baixar = 0;
            }
            return new JsonObject { ["tamanho"] = tamanho, ["sha256"] = sha, ["baixar"] = baixar };
        }

        // Serve a pasta publicada até o ouvinte ser parado; 404 para o que não houver.
        public static HttpListener Servir(string pasta, int porta)
        {
            var ouvinte = new HttpListener();
            ouvinte.Prefixes.Add("http://127.0.0.1:" + porta + "/");
            ouvinte.Start();
            Task.Run(async () =>
            {
                while (ouvinte.IsListening)
                {
                    HttpListenerContext c = await ouvinte.GetContextAsync();
                    _ = Task.Run(() => Responder(c, pasta));
                }
            });
            return ouvinte;
        }

        private static void Responder(HttpListenerContext c, string pasta)
        {
            string arquivo = Path.Combine(pasta, c.Request.Url.AbsolutePath.TrimStart('/'));
            if (File.Exists(arquivo))
                using (var f = File.OpenRead(arquivo))
                {
                    c.Response.ContentLength64 = f.Length;
                    f.CopyTo(c.Response.OutputStream);
                }
            else
                c.Response.StatusCode = 404;
            c.Response.Close();
        }
    }
}
