using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Text;

namespace FNALauncher
{
    [DataContract]
    public class Manifesto
    {
        [DataMember(Name = "versao")] public string Versao;
        [DataMember(Name = "data")] public string Data;
        [DataMember(Name = "executavel")] public string Executavel = "FNA.exe";
        [DataMember(Name = "arquivos")] public List<ArquivoJogo> Arquivos = new List<ArquivoJogo>();
        [DataMember(Name = "launcher")] public InfoLauncher Launcher;
        [DataMember(Name = "vitrine")] public Vitrine Vitrine;

        public long TamanhoTotal { get { long t = 0; foreach (var a in Arquivos) t += a.Tamanho; return t; } }
        public long DownloadTotal { get { long t = 0; foreach (var a in Arquivos) t += a.TamanhoDownload; return t; } }
        public static Manifesto Ler(string json) { return Json.Ler<Manifesto>(json); }
    }

    [DataContract]
    public class ArquivoJogo
    {
        [DataMember(Name = "caminho")] public string Caminho;
        [DataMember(Name = "tamanho")] public long Tamanho;
        [DataMember(Name = "sha256")] public string Sha256;
        [DataMember(Name = "baixar")] public long Baixar;

        public long TamanhoDownload { get { return Baixar > 0 ? Baixar : Tamanho; } }
    }

    [DataContract]
    public class InfoLauncher
    {
        [DataMember(Name = "versao")] public string Versao;
        [DataMember(Name = "sha256")] public string Sha256;
        [DataMember(Name = "tamanho")] public long Tamanho;
        [DataMember(Name = "baixar")] public long Baixar;
    }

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
        public static T Ler<T>(string json)
        {
            var s = new DataContractJsonSerializer(typeof(T));
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                return (T)s.ReadObject(ms);
        }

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

    // ---------------- textos em pt / en / es ----------------
    public static class Textos
    {
        public static string Idioma = "pt";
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
        private static int I { get { return Idioma == "en" ? 1 : Idioma == "es" ? 2 : 0; } }
        public static string T(string chave)
        {
            string[] v; if (!t.TryGetValue(chave, out v)) return chave; return v[I];
        }
    }
}
