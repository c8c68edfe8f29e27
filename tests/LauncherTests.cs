/*
 * Tests run Atualizador end to end against a real loopback HTTP server from Servidor. Each test
 * instance writes a small game under a temp root's "jogo" folder and serves the "publicado"
 * folder. Each test then publishes with Servidor.Publicar and lets the Atualizador fetch the
 * manifest and install into "instalado". Registro collects download progress so tests can check
 * byte totals. Dispose stops the listener and deletes the whole root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FNALauncher;
using FNALauncher.Stubs;
using Xunit;

// Uma classe só: os testes dividem o estado.json e o FNALauncher.exe da pasta do launcher, e rodam um por vez.
public class LauncherTests : IDisposable
{
    /// <summary>
    /// Exe and Igual come from fixed seeds, so reruns see identical bytes. Mapa is "horda "
    /// repeated 2000 times, 12000 bytes, so gzip shrinks it and Guardar stores it compressed.
    /// </summary>
    private static readonly byte[] Exe = Aleatorio(3000, 1), Igual = Aleatorio(500, 2),
        Mapa = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("horda ", 2000)));
    private readonly string raiz = Directory.CreateTempSubdirectory("fna-teste-").FullName;
    private readonly int porta = PortaLivre();
    private readonly HttpListener servidor;

    public LauncherTests()
    {
        Escrever("FNA.exe", Exe);
        Escrever("Dados/mapa.txt", Mapa);
        Escrever("Dados/a.bin", Igual);
        // Igual is written under two paths. Both share one sha256 and so one blob on the server,
        // and the download total in InstalaDoZero counts it once.
        Escrever("Extra/b.bin", Igual);
        // The server starts before anything is published. Responder checks File.Exists on every
        // request, so what a test publishes later is served, and until then every path answers
        // 404.
        servidor = Servidor.Servir(Publicado, porta);
    }

    public void Dispose()
    {
        servidor.Stop();
        Directory.Delete(raiz, true);
    }

    private string Url { get { return "http://127.0.0.1:" + porta; } }
    private string Publicado { get { return Path.Combine(raiz, "publicado"); } }
    private string Instalado(string caminho) { return Path.Combine(raiz, "instalado", caminho); }

    [Fact]
    public void TextosNasTresLinguas()
    {
        var esperado = new Dictionary<string, string> { { "pt", "JOGAR" }, { "en", "PLAY" }, { "es", "JUGAR" } };
        foreach (var par in esperado)
        {
            Textos.Idioma = par.Key;
            Assert.Equal(par.Value, Textos.T("jogar"));
        }
        // Textos.Idioma is static, so it is set back to "pt". A key with no text comes back
        // unchanged.
        Textos.Idioma = "pt";
        Assert.Equal("chaveQueNaoExiste", Textos.T("chaveQueNaoExiste"));
    }

    [Fact]
    public async Task SemServidorConfiguradoOuNoAr()
    {
        // A URL on updates.example counts as not configured. A free port with no listener makes
        // BaixarManifesto throw HttpRequestException.
        Assert.False(new Atualizador("https://updates.example").Configurado);
        Assert.True(new Atualizador(Url).Configurado);
        var fora = new Atualizador("http://127.0.0.1:" + PortaLivre());
        await Assert.ThrowsAsync<HttpRequestException>(() => fora.BaixarManifesto(CancellationToken.None));
    }

    [Fact]
    public void EstadoSobreviveAoReinicio()
    {
        Atualizador atu = Novo();
        atu.Estado.Idioma = "es";
        atu.Estado.FecharAoJogar = false;
        atu.SalvarEstado();
        // The new instance reads back the saved state, including the PastaJogo that Novo set.
        var depois = new Atualizador(Url);
        Assert.Equal("es", depois.Estado.Idioma);
        Assert.False(depois.Estado.FecharAoJogar);
        Assert.Equal(Instalado(""), depois.Estado.PastaJogo);
    }

    [Fact]
    public async Task InstalaDoZero()
    {
        Servidor.Publicar(Path.Combine(raiz, "jogo"), "1.0", Publicado, null, null, null);
        Atualizador atu = Novo();
        await atu.BaixarManifesto(CancellationToken.None);
        Assert.True(atu.PrecisaAtualizar);
        var prog = new Registro();
        await atu.Atualizar(prog, CancellationToken.None);

        Assert.Equal(Exe, File.ReadAllBytes(Instalado("FNA.exe")));
        Assert.Equal(Mapa, File.ReadAllBytes(Instalado("Dados/mapa.txt")));
        Assert.Equal(Igual, File.ReadAllBytes(Instalado("Dados/a.bin")));
        Assert.Equal(Igual, File.ReadAllBytes(Instalado("Extra/b.bin")));
        Assert.True(atu.JogoInstalado);
        Assert.Equal("1.0", atu.VersaoInstalada);
        Assert.False(atu.PrecisaAtualizar);
        // Mapa's compressed size must lie between 1 and 11999. The final total is then 3000 for
        // Exe plus 500 for Igual plus that size, and Feito must reach it.
        long mapaGzip = atu.Remoto.Arquivos.Single(a => a.Caminho == "Dados/mapa.txt").Baixar;
        Assert.InRange(mapaGzip, 1, Mapa.Length - 1);
        Assert.Equal(Exe.Length + Igual.Length + mapaGzip, prog.Baixando.Last().Total);
        Assert.Equal(prog.Baixando.Last().Total, prog.Baixando.Last().Feito);
    }

    [Fact]
    public async Task AtualizaSoOQueMudou()
    {
        await Instalar();
        DateTime exeAntes = File.GetLastWriteTimeUtc(Instalado("FNA.exe"));
        // 700 random bytes replace the map and b.bin is removed before publishing version 2.0.
        Escrever("Dados/mapa.txt", Aleatorio(700, 4));
        File.Delete(Path.Combine(raiz, "jogo", "Extra", "b.bin"));
        Servidor.Publicar(Path.Combine(raiz, "jogo"), "2.0", Publicado, null, null, null);

        // This Atualizador is built with the plain constructor, not Novo, so it starts from the
        // state that Instalar saved.
        var atu = new Atualizador(Url);
        await atu.BaixarManifesto(CancellationToken.None);
        Assert.True(atu.PrecisaAtualizar);
        var prog = new Registro();
        await atu.Atualizar(prog, CancellationToken.None);

        Assert.Equal(Aleatorio(700, 4), File.ReadAllBytes(Instalado("Dados/mapa.txt")));
        // Only the changed map is downloaded, 700 bytes. The removed file is deleted locally, and
        // the unchanged FNA.exe keeps its write time.
        Assert.Equal(700, prog.Baixando.Last().Total);
        Assert.False(File.Exists(Instalado("Extra/b.bin")));
        Assert.Equal(exeAntes, File.GetLastWriteTimeUtc(Instalado("FNA.exe")));
        Assert.Equal("2.0", atu.VersaoInstalada);
    }

    [Fact]
    public async Task ReparaArquivoEstragado()
    {
        Atualizador atu = await Instalar();
        byte[] estragado = (byte[])Exe.Clone();
        // One flipped byte changes the file's hash. Atualizar runs again without a new manifest
        // and must restore the original content.
        estragado[10] ^= 0xFF;
        File.WriteAllBytes(Instalado("FNA.exe"), estragado);
        await atu.Atualizar(new Registro(), CancellationToken.None);
        Assert.Equal(Exe, File.ReadAllBytes(Instalado("FNA.exe")));
    }

    [Fact]
    public async Task ConteudoErradoNaoFicaEContinuaDeOndeParou()
    {
        Servidor.Publicar(Path.Combine(raiz, "jogo"), "1.0", Publicado, null, null, null);
        string noServidor = Path.Combine(Publicado, "arquivos", Convert.ToHexStringLower(SHA256.HashData(Exe)));
        // The blob at Exe's hash gets wrong bytes of the same length. The download must fail with
        // InvalidDataException and leave no FNA.exe installed.
        File.WriteAllBytes(noServidor, Aleatorio(Exe.Length, 5));
        Atualizador atu = Novo();
        await atu.BaixarManifesto(CancellationToken.None);

        await Assert.ThrowsAsync<InvalidDataException>(() => atu.Atualizar(new Registro(), CancellationToken.None));
        Assert.False(File.Exists(Instalado("FNA.exe")));

        File.WriteAllBytes(noServidor, Exe);
        var prog = new Registro();
        await atu.Atualizar(prog, CancellationToken.None);
        Assert.Equal(Exe, File.ReadAllBytes(Instalado("FNA.exe")));
        // After the blob is fixed, only Exe's 3000 bytes are downloaded. The files fetched during
        // the failed run are kept.
        Assert.Equal(Exe.Length, prog.Baixando.Last().Total);
    }

    [Fact]
    public async Task AtualizaOProprioLauncher()
    {
        string exe = Path.Combine(AppContext.BaseDirectory, "FNALauncher.exe"), novo = Path.Combine(raiz, "novo.exe");
        // A fake FNALauncher.exe is written next to the test binaries, where the launcher looks
        // for itself.
        File.WriteAllText(exe, "launcher velho");
        File.WriteAllBytes(novo, Aleatorio(800, 3));
        Servidor.Publicar(Path.Combine(raiz, "jogo"), "1.0", Publicado, novo, Atualizador.VersaoLauncher, null);
        Atualizador atu = Novo();
        await atu.BaixarManifesto(CancellationToken.None);
        // A launcher published with the same VersaoLauncher is not outdated. Version 99.0 is.
        Assert.False(atu.LauncherDesatualizado);

        Servidor.Publicar(Path.Combine(raiz, "jogo"), "1.0", Publicado, novo, "99.0", null);
        await atu.BaixarManifesto(CancellationToken.None);
        Assert.True(atu.LauncherDesatualizado);
        string[] antes = Directory.GetFiles(AppContext.BaseDirectory);
        Assert.Equal(exe, await atu.AtualizarLauncher(CancellationToken.None));
        Assert.Equal(Aleatorio(800, 3), File.ReadAllBytes(exe));
        // The update leaves exactly one extra file in the folder, and LimparLauncherVelho removes
        // it.
        Assert.Single(Directory.GetFiles(AppContext.BaseDirectory).Except(antes));
        Atualizador.LimparLauncherVelho();
        Assert.Empty(Directory.GetFiles(AppContext.BaseDirectory).Except(antes));
    }

    // Um Atualizador com a pasta do jogo trocada para uma vazia, como faz TrocarPasta_Click.
    private Atualizador Novo()
    {
        var atu = new Atualizador(Url);
        // The version, file list and hash cache are cleared because estado.json persists between
        // tests. Without this, an earlier test's install would leak into the next one.
        atu.Estado.PastaJogo = Instalado("");
        atu.Estado.VersaoInstalada = null;
        atu.Estado.Arquivos = new List<string>();
        atu.Estado.Cache = new List<CacheHash>();
        return atu;
    }

    private async Task<Atualizador> Instalar()
    {
        Servidor.Publicar(Path.Combine(raiz, "jogo"), "1.0", Publicado, null, null, null);
        Atualizador atu = Novo();
        await atu.BaixarManifesto(CancellationToken.None);
        await atu.Atualizar(new Registro(), CancellationToken.None);
        return atu;
    }

    private void Escrever(string caminho, byte[] dados)
    {
        string arquivo = Path.Combine(raiz, "jogo", caminho);
        Directory.CreateDirectory(Path.GetDirectoryName(arquivo));
        File.WriteAllBytes(arquivo, dados);
    }

    private static byte[] Aleatorio(int tamanho, int semente)
    {
        var dados = new byte[tamanho];
        new Random(semente).NextBytes(dados);
        return dados;
    }

    private static int PortaLivre()
    {
        // Port 0 lets the system choose a free port. The listener is stopped right away so that
        // port can be reused.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int porta = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return porta;
    }

    private class Registro : IProgress<Progresso>
    {
        public readonly List<Progresso> Baixando = new List<Progresso>();
        /// <summary>
        /// Only reports from the "Baixando" stage are kept, so Last() is the final download report.
        /// </summary>
        public void Report(Progresso p) { if (p.Etapa == "Baixando") Baixando.Add(p); }
    }
}
