/*
 * Keeps a local game folder and the launcher's own executable matched to a JSON manifest fetched
 * over HTTP, and supplies the launcher's screen texts in three languages. The data-contract
 * classes mirror the manifest, the saved local state and a config holding the base address, and
 * Json turns them to and from UTF-8 text. Atualizador drives the work: BaixarManifesto must run
 * first to fill Remoto. Atualizar then checks every listed file against the disk, downloads
 * missing content once per hash, copies duplicates, deletes files dropped from the manifest and
 * saves the new state, reporting through Progresso. AtualizarLauncher swaps the launcher
 * executable, and Textos picks strings by the shared Idioma code.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace FNALauncher
{
    /// <summary>
    /// Root of manifesto.json. The Executavel default and the empty list apply only to objects
    /// built with new; DataContractJsonSerializer does not run field initializers, so members
    /// absent from the JSON come back null.
    /// </summary>
    [DataContract]
    public class Manifesto
    {
        [DataMember(Name = "versao")] public string Versao;
        [DataMember(Name = "data")] public string Data;
        [DataMember(Name = "executavel")] public string Executavel = "FNA.exe";
        [DataMember(Name = "arquivos")] public List<ArquivoJogo> Arquivos = new List<ArquivoJogo>();
        [DataMember(Name = "launcher")] public InfoLauncher Launcher;
        [DataMember(Name = "vitrine")] public Vitrine Vitrine;

        /// <summary>
        /// Sums the unpacked sizes of all listed files; DownloadTotal below sums the bytes sent
        /// over the network, which is smaller when entries are gzipped.
        /// </summary>
        public long TamanhoTotal { get { long t = 0; foreach (var a in Arquivos) t += a.Tamanho; return t; } }
        public long DownloadTotal { get { long t = 0; foreach (var a in Arquivos) t += a.TamanhoDownload; return t; } }
        public static Manifesto Ler(string json) { return Json.Ler<Manifesto>(json); }
    }

    /// <summary>
    /// One game file: Caminho is relative to the game folder with '/' separators, Sha256 is the
    /// lowercase hex hash of the unpacked content and also its name under arquivos/ on the server,
    /// and Baixar is the gzip size, or 0 when the server sends raw bytes.
    /// </summary>
    [DataContract]
    public class ArquivoJogo
    {
        [DataMember(Name = "caminho")] public string Caminho;
        [DataMember(Name = "tamanho")] public long Tamanho;
        [DataMember(Name = "sha256")] public string Sha256;
        [DataMember(Name = "baixar")] public long Baixar;

        /// <summary>
        /// Bytes expected on the network: Baixar 0 with Tamanho 1000 gives 1000; Baixar 400 gives
        /// 400.
        /// </summary>
        public long TamanhoDownload { get { return Baixar > 0 ? Baixar : Tamanho; } }
    }

    /// <summary>
    /// Same fields as ArquivoJogo, for the launcher executable; Versao is parsed by
    /// LauncherDesatualizado.
    /// </summary>
    [DataContract]
    public class InfoLauncher
    {
        [DataMember(Name = "versao")] public string Versao;
        [DataMember(Name = "sha256")] public string Sha256;
        [DataMember(Name = "tamanho")] public long Tamanho;
        [DataMember(Name = "baixar")] public long Baixar;
    }

    /// <summary>
    /// Text and image references for the launcher's front page, carried in the manifest;
    /// Atualizador reads none of these fields.
    /// </summary>
    [DataContract]
    public class Vitrine
    {
        [DataMember(Name = "selo")] public string Selo;
        [DataMember(Name = "titulo1")] public string Titulo1;
        [DataMember(Name = "titulo2")] public string Titulo2;
        [DataMember(Name = "subtitulo")] public string Subtitulo;
        [DataMember(Name = "descricao")] public string Descricao;
        [DataMember(Name = "chips")] public List<string> Chips;
        [DataMember(Name = "arte")] public string Arte;
        [DataMember(Name = "novidades")] public List<Novidade> Novidades;
        [DataMember(Name = "notas")] public string Notas;
        [DataMember(Name = "agentes")] public List<Agente> Agentes;
    }

    [DataContract]
    public class Agente
    {
        [DataMember(Name = "nome")] public string Nome;
        [DataMember(Name = "classe")] public string Classe;
        [DataMember(Name = "cor")] public string Cor;
        [DataMember(Name = "titulo1")] public string Titulo1;
        [DataMember(Name = "titulo2")] public string Titulo2;
        [DataMember(Name = "subtitulo")] public string Subtitulo;
        [DataMember(Name = "descricao")] public string Descricao;
        [DataMember(Name = "arte")] public string Arte;
        [DataMember(Name = "rosto")] public string Rosto;
    }

    [DataContract]
    public class Novidade
    {
        [DataMember(Name = "etiqueta")] public string Etiqueta;
        [DataMember(Name = "titulo")] public string Titulo;
        [DataMember(Name = "imagem")] public string Imagem;
        [DataMember(Name = "link")] public string Link;
        [DataMember(Name = "descricao")] public string Descricao;
    }

    /// <summary>
    /// Saved to estado.json beside the launcher. Arquivos is the manifest path list from the last
    /// completed update and decides what to delete next time; Cache lets Confere skip hashing
    /// unchanged files. The defaults hold only for a new object, not for one read from a file that
    /// lacks those keys.
    /// </summary>
    [DataContract]
    public class EstadoLocal
    {
        [DataMember(Name = "pastaJogo")] public string PastaJogo;
        [DataMember(Name = "versaoInstalada")] public string VersaoInstalada;
        [DataMember(Name = "arquivos")] public List<string> Arquivos = new List<string>();
        [DataMember(Name = "cache")] public List<CacheHash> Cache = new List<CacheHash>();
        [DataMember(Name = "fecharAoJogar")] public bool FecharAoJogar = true;
        [DataMember(Name = "idioma")] public string Idioma = "pt";
    }

    /// <summary>
    /// If a file still has this path, length and UTC last-write ticks, its content is taken to be
    /// Sha256 without reading it.
    /// </summary>
    [DataContract]
    public class CacheHash
    {
        [DataMember(Name = "c")] public string Caminho;
        [DataMember(Name = "t")] public long Tamanho;
        [DataMember(Name = "m")] public long Modificado;
        [DataMember(Name = "h")] public string Sha256;
    }

    [DataContract]
    public class ConfigLauncher
    {
        [DataMember(Name = "baseUrl")] public string BaseUrl;
    }

    public static class Json
    {
        /// <summary>
        /// Encodes the text as UTF-8 and deserializes it; JSON member names come from the
        /// DataMember attributes, not from the C# names.
        /// </summary>
        public static T Ler<T>(string json)
        {
            var s = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return (T)s.ReadObject(ms);
        }

        /// <summary>
        /// Serializes into memory and decodes the UTF-8 bytes back to a string, which SalvarEstado
        /// writes to disk.
        /// </summary>
        public static string Escrever<T>(T obj)
        {
            var s = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream())
            {
                s.WriteObject(ms, obj);
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }

    /// <summary>
    /// Fracao runs from 0 to 1 within the current Etapa; Feito, Total and Velocidade (bytes per
    /// second) are set only during the download stage.
    /// </summary>
    public class Progresso
    {
        public string Etapa;
        public long Feito;
        public long Total;
        public double Fracao;
        public double Velocidade;
    }

    // Lê o manifesto do servidor de atualização e deixa a pasta do jogo (e o próprio launcher) igual a ele.
    public class Atualizador
    {
        /// <summary>
        /// One static HttpClient serves every request from every instance.
        /// </summary>
        private static readonly HttpClient cliente = new HttpClient();
        private static readonly string pastaLauncher = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string exeLauncher = Path.Combine(pastaLauncher, "FNALauncher.exe");
        /// <summary>
        /// The running executable is renamed to this during self-update and deleted on a later
        /// start by LimparLauncherVelho.
        /// </summary>
        private static readonly string exeVelho = exeLauncher + ".velho";
        private readonly string arquivoEstado = Path.Combine(pastaLauncher, "estado.json");
        private readonly string baseUrl;

        public EstadoLocal Estado { get; private set; }
        public Manifesto Remoto { get; private set; }

        public Atualizador(string baseUrl)
        {
            // Null becomes empty, and trailing slashes are removed, so a base ending in "/" still
            // yields a single slash before "manifesto.json".
            this.baseUrl = (baseUrl ?? "").TrimEnd('/');
            // With no saved state, the game folder defaults to a "Jogo" subfolder of the launcher
            // folder; a malformed estado.json throws here.
            Estado = File.Exists(arquivoEstado)
                ? Json.Ler<EstadoLocal>(File.ReadAllText(arquivoEstado))
                : new EstadoLocal { PastaJogo = Path.Combine(pastaLauncher, "Jogo") };
        }

        public static string VersaoLauncher { get { return typeof(Atualizador).Assembly.GetName().Version.ToString(3); } }
        /// <summary>
        /// False when no base address was given or when it equals the one literal checked here.
        /// </summary>
        public bool Configurado { get { return baseUrl != "" && baseUrl != "https://updates.example"; } }
        /// <summary>
        /// Installation is judged only by FNA.exe existing in the game folder, not by the
        /// manifest's Executavel.
        /// </summary>
        public bool JogoInstalado { get { return File.Exists(Path.Combine(Estado.PastaJogo, "FNA.exe")); } }
        /// <summary>
        /// The recorded version is ignored once the executable is gone, so PrecisaAtualizar turns
        /// true.
        /// </summary>
        public string VersaoInstalada { get { return JogoInstalado ? Estado.VersaoInstalada : null; } }
        /// <summary>
        /// Any difference counts, not only a newer version: remote "1.0" against installed "1.1"
        /// still asks for an update.
        /// </summary>
        public bool PrecisaAtualizar { get { return Remoto != null && VersaoInstalada != Remoto.Versao; } }

        /// <summary>
        /// True only when the manifest names a parseable launcher version above this assembly's:
        /// "1.3" beats "1.2.3" because minor 3 exceeds 2. An unparseable string gives false.
        /// </summary>
        public bool LauncherDesatualizado
        {
            get
            {
                Version v;
                return Remoto?.Launcher != null && Version.TryParse(Remoto.Launcher.Versao, out v)
                    && v > new Version(VersaoLauncher);
            }
        }

        /// <summary>
        /// Overwrites estado.json whole.
        /// </summary>
        public void SalvarEstado() { File.WriteAllText(arquivoEstado, Json.Escrever(Estado)); }

        /// <summary>
        /// A non-success status throws before parsing, which leaves the previous Remoto in place.
        /// </summary>
        public async Task BaixarManifesto(CancellationToken ct)
        {
            using (var resp = await cliente.GetAsync(baseUrl + "/manifesto.json", ct))
                Remoto = Manifesto.Ler(await resp.EnsureSuccessStatusCode().Content.ReadAsStringAsync());
        }

        // Instalar, atualizar e reparar: confere cada arquivo e baixa só o conteúdo que falta ou está diferente.
        public async Task Atualizar(IProgress<Progresso> progresso, CancellationToken ct)
        {
            // Remoto must already be loaded by BaixarManifesto.
            Manifesto m = Remoto;
            // Rebuilt from scratch, holding only files verified or written in this run, so entries
            // for removed files drop out.
            var cache = new List<CacheHash>();
            var faltam = new Dictionary<string, List<ArquivoJogo>>();  // conteúdo repetido baixa uma vez só
            long total = 0;
            for (int i = 0; i < m.Arquivos.Count; i++)
            {
                ct.ThrowIfCancellationRequested();
                // Fracao during checking is index over count: the 10th of 40 files reports 9/40 =
                // 0.225.
                progresso.Report(new Progresso { Etapa = "Conferindo arquivos", Fracao = (double)i / m.Arquivos.Count });
                ArquivoJogo a = m.Arquivos[i];
                // A file that already matches is recorded with its current timestamp and never
                // downloaded.
                if (Confere(a)) { Anotar(cache, a); continue; }
                List<ArquivoJogo> iguais;
                // Keyed by hash: a second path with the same content joins the first one's list,
                // and total counts the download once, so two 500-byte copies add 500, not 1000.
                if (!faltam.TryGetValue(a.Sha256, out iguais))
                {
                    faltam[a.Sha256] = iguais = new List<ArquivoJogo>();
                    total += a.TamanhoDownload;
                }
                iguais.Add(a);
            }

            long feito = 0;
            var relogio = Stopwatch.StartNew();
            foreach (List<ArquivoJogo> iguais in faltam.Values)
            {
                string primeiro = Local(iguais[0].Caminho);
                // feito counts received bytes, compressed ones when gzip is used, which matches a
                // total built from TamanhoDownload.
                await Baixar(iguais[0].Sha256, iguais[0].Baixar, primeiro, n =>
                {
                    feito += n;
                    progresso.Report(new Progresso { Etapa = "Baixando", Feito = feito, Total = total,
                        Fracao = (double)feito / total, Velocidade = feito / relogio.Elapsed.TotalSeconds });
                }, ct);
                // Other paths with the same content are copied from the first one, overwriting,
                // instead of being downloaded again.
                foreach (ArquivoJogo a in iguais)
                {
                    string local = Local(a.Caminho);
                    if (local != primeiro)
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(local));
                        File.Copy(primeiro, local, true);
                    }
                    // Recorded after the copy so the entry holds the copy's own length and
                    // timestamp.
                    Anotar(cache, a);
                }
            }

            // Every path in the previous install's list but absent from the new manifest is
            // deleted; the match is exact, case-sensitive string equality.
            List<string> novos = m.Arquivos.Select(a => a.Caminho).ToList();
            foreach (string velho in Estado.Arquivos.Except(novos))
                if (File.Exists(Local(velho))) File.Delete(Local(velho));
            // Reached only after every download succeeded; an exception earlier leaves estado.json
            // at the old version and old cache, so the next run checks everything again.
            Estado.VersaoInstalada = m.Versao;
            Estado.Arquivos = novos;
            Estado.Cache = cache;
            SalvarEstado();
        }

        // Baixa o launcher novo, põe o atual de lado e o novo no lugar dele. Devolve o caminho para abrir.
        public async Task<string> AtualizarLauncher(CancellationToken ct)
        {
            // Downloaded next to the executable under ".novo" and verified before anything is
            // moved.
            string novo = exeLauncher + ".novo";
            await Baixar(Remoto.Launcher.Sha256, Remoto.Launcher.Baixar, novo, n => { }, ct);
            // Clears a leftover ".velho" first, because File.Move fails when the destination
            // exists.
            File.Delete(exeVelho);
            // The running executable is renamed, not deleted, which frees its name for the new
            // file.
            File.Move(exeLauncher, exeVelho);
            File.Move(novo, exeLauncher);
            return exeLauncher;
        }

        // O launcher velho pode ainda estar aberto, fechando, quando o novo começa: fica para a próxima.
        public static void LimparLauncherVelho()
        {
            // Any failure, such as the old process still holding the file, is ignored, and a later
            // start tries again.
            try { File.Delete(exeVelho); }
            catch { }
        }

        /// <summary>
        /// "Data/a.pak" becomes PastaJogo\Data\a.pak on Windows.
        /// </summary>
        private string Local(string caminho)
        {
            return Path.Combine(Estado.PastaJogo, caminho.Replace('/', Path.DirectorySeparatorChar));
        }

        // Tamanho primeiro; o SHA-256 sai do cache quando caminho, tamanho e data não mudaram.
        private bool Confere(ArquivoJogo a)
        {
            // A missing file or a wrong length fails at once, without hashing.
            var info = new FileInfo(Local(a.Caminho));
            if (!info.Exists || info.Length != a.Tamanho) return false;
            // A cache hit needs all four fields to match, including the expected hash, so an entry
            // recorded for older content cannot vouch for a new manifest entry; otherwise the
            // whole file is hashed.
            return Estado.Cache.Any(c => c.Caminho == a.Caminho && c.Tamanho == info.Length
                       && c.Modificado == info.LastWriteTimeUtc.Ticks && c.Sha256 == a.Sha256)
                   || Hash(info.FullName) == a.Sha256;
        }

        /// <summary>
        /// Called only once the file is known to match, so the next run's Confere can trust the
        /// entry.
        /// </summary>
        private void Anotar(List<CacheHash> cache, ArquivoJogo a)
        {
            var info = new FileInfo(Local(a.Caminho));
            cache.Add(new CacheHash { Caminho = a.Caminho, Tamanho = info.Length, Modificado = info.LastWriteTimeUtc.Ticks, Sha256 = a.Sha256 });
        }

        /// <summary>
        /// Lowercase hex without dashes: bytes 0xAB 0x01 give "ab01".
        /// </summary>
        private static string Hash(string arquivo)
        {
            using (var sha = SHA256.Create())
            using (var f = File.OpenRead(arquivo))
                return BitConverter.ToString(sha.ComputeHash(f)).Replace("-", "").ToLowerInvariant();
        }

        // Baixa arquivos/{sha256} (em gzip quando baixar > 0) e só dá ao arquivo o nome certo depois de conferir o SHA-256.
        private async Task Baixar(string sha256, long baixar, string destino, Action<int> lido, CancellationToken ct)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destino));
            // Compressed downloads land in destino.gz and are unpacked into destino.parte; raw
            // ones go straight into .parte. destino itself changes only at the end, so a failed or
            // cancelled download never replaces a good file.
            string parte = destino + ".parte", bruto = baixar > 0 ? destino + ".gz" : parte;
            // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
            // chunks rather than buffered whole.
            using (var resp = await cliente.GetAsync(baseUrl + "/arquivos/" + sha256, HttpCompletionOption.ResponseHeadersRead, ct))
            using (Stream rede = await resp.EnsureSuccessStatusCode().Content.ReadAsStreamAsync())
            using (var saida = File.Create(bruto))
            {
                // Reads in 80 KB chunks, and lido receives each count right after it is written.
                var buffer = new byte[81920];
                int n;
                while ((n = await rede.ReadAsync(buffer, 0, buffer.Length, ct)) > 0)
                {
                    await saida.WriteAsync(buffer, 0, n, ct);
                    lido(n);
                }
            }
            if (baixar > 0)
            {
                using (var gz = new GZipStream(File.OpenRead(bruto), CompressionMode.Decompress))
                using (var saida = File.Create(parte))
                    gz.CopyTo(saida);
                File.Delete(bruto);
            }
            // An ordinal comparison with lowercase hex, so manifest hashes must be lowercase to
            // match.
            if (Hash(parte) != sha256)
            {
                File.Delete(parte);
                throw new InvalidDataException("O arquivo baixado não confere: " + Path.GetFileName(destino));
            }
            // The old file is deleted first because File.Move does not overwrite; File.Delete does
            // nothing when the file is absent.
            File.Delete(destino);
            File.Move(parte, destino);
        }
    }

    // ---------------- textos em pt / en / es ----------------
    public static class Textos
    {
        /// <summary>
        /// Shared by all callers: "en" selects English, "es" Spanish, and any other value
        /// Portuguese.
        /// </summary>
        public static string Idioma = "pt";
        /// <summary>
        /// Each array holds pt, en and es in that order, indexed by I.
        /// </summary>
        private static readonly Dictionary<string, string[]> t = new Dictionary<string, string[]>
        {
            {"inicio", new[]{"INÍCIO","HOME","INICIO"}},
            {"mapas", new[]{"MAPAS E MODOS","MAPS AND MODES","MAPAS Y MODOS"}},
            {"jogar", new[]{"JOGAR","PLAY","JUGAR"}},
            {"atualizar", new[]{"ATUALIZAR","UPDATE","ACTUALIZAR"}},
            {"instalar", new[]{"INSTALAR","INSTALL","INSTALAR"}},
            {"tentar", new[]{"TENTAR DE NOVO","TRY AGAIN","REINTENTAR"}},
            {"aguarde", new[]{"AGUARDE","PLEASE WAIT","ESPERA"}},
            {"pronto", new[]{"Pronto para jogar","Ready to play","Listo para jugar"}},
            {"precisaAtualizar", new[]{"Atualização disponível","Update available","Actualización disponible"}},
            {"naoInstalado", new[]{"Jogo não instalado","Game not installed","Juego no instalado"}},
            {"semConexao", new[]{"Sem conexão","Offline","Sin conexión"}},
            {"versao", new[]{"Versão","Version","Versión"}},
            {"jogarInstalada", new[]{"Jogar versão instalada","Play installed version","Jugar versión instalada"}},
            {"betaFechado", new[]{"BETA FECHADO","CLOSED BETA","BETA CERRADA"}},
            {"agentes", new[]{"AGENTES","AGENTS","AGENTES"}},
            {"betaLiberado", new[]{"BETA LIBERADO","BETA ACCESS","BETA ACTIVA"}},
            {"ajustes", new[]{"AJUSTES","SETTINGS","AJUSTES"}},
            {"pasta", new[]{"Pasta do jogo","Game folder","Carpeta del juego"}},
            {"pastaSub", new[]{"Já tem o jogo em outra pasta? Escolha ela aqui.","Already have the game in another folder? Pick it here.","¿Ya tienes el juego en otra carpeta? Elígela aquí."}},
            {"trocarPasta", new[]{"Trocar pasta","Change folder","Cambiar carpeta"}},
            {"abrir", new[]{"Abrir","Open","Abrir"}},
            {"reparar", new[]{"Reparar jogo","Repair game","Reparar juego"}},
            {"repararSub", new[]{"Reparar confere todos os arquivos e baixa só o que estiver diferente.","Repair checks every file and downloads only what differs.","Reparar revisa todos los archivos y descarga solo lo diferente."}},
            {"idioma", new[]{"Idioma","Language","Idioma"}},
            {"idiomaSub", new[]{"Escolha a língua das telas do launcher.","Choose the launcher language.","Elige el idioma del launcher."}},
            {"conta", new[]{"Conta","Account","Cuenta"}},
            {"contaFrase", new[]{"Você joga como ","You play as ","Juegas como "}},
            {"contaSub", new[]{"A conta, as moedas e as skins são as do jogo (entre com Google na tela inicial do FNA).","Your account, coins and skins are the game's (sign in with Google on the FNA start screen).","La cuenta, las monedas y las skins son las del juego (entra con Google en la pantalla inicial de FNA)."}},
            {"fecharAoJogar", new[]{"Fechar o launcher quando o jogo abrir","Close the launcher when the game starts","Cerrar el launcher al abrir el juego"}},
            {"dev", new[]{"Quem desenvolveu","Developed by","Desarrollado por"}},
            {"devSub", new[]{"Jogo independente brasileiro feito na Unity. Siga para ver as novidades primeiro.","Independent Brazilian game made in Unity. Follow to see the news first.","Juego independiente brasileño hecho en Unity. Síguenos para ver las novedades primero."}},
            {"fecheJogo", new[]{"Feche o FNA antes de atualizar.","Close FNA before updating.","Cierra FNA antes de actualizar."}},
        };
        /// <summary>
        /// "en" gives 1, "es" gives 2, and "pt" or "fr" both give 0.
        /// </summary>
        private static int I { get { return Idioma == "en" ? 1 : Idioma == "es" ? 2 : 0; } }
        /// <summary>
        /// An unknown key is returned as is, so T("xyz") gives "xyz".
        /// </summary>
        public static string T(string chave)
        {
            string[] v; if (!t.TryGetValue(chave, out v)) return chave; return v[I];
        }
    }
}
