/*
 * Main launcher window. On load it reads the base address and saved state, then shows a default
 * showcase and downloads the update manifest. From the manifest it sets a single current action
 * (install, update, play or retry), which drives the big button, the status line and the update
 * card. Downloads run on a background task through the update helper and report progress back
 * through `Progress<T>` on the UI thread. Alongside this, the window runs an agent picker, an
 * endless map carousel on a timer, and overlay panels for details and settings that blur the
 * content and pause the carousel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.IO.Path;

namespace FNALauncher
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Base address used only when neither a `--base` argument nor a non-empty `BaseUrl` in
        /// launcher.json is found; see LerBaseUrl.
        /// </summary>
        public const string BaseUrlPadrao = "https://updates.example";

        /// <summary>
        /// Update helper that owns the saved state and the remote manifest. It is created in
        /// Iniciar, so members that touch it (AtualizarRodape, the settings handlers) assume
        /// Iniciar has run.
        /// </summary>
        private Atualizador atu;
        /// <summary>
        /// Action the main button performs. `Nenhuma` hides the button, and `TentarDeNovo` reruns
        /// the whole start-up sequence.
        /// </summary>
        private enum Acao { Nenhuma, Instalar, Atualizar, Jogar, TentarDeNovo }
        /// <summary>
        /// Current button action. It is written only by Mostrar and read by the click handler, the
        /// language buttons and the late size update in DecidirAcao.
        /// </summary>
        private Acao acao = Acao.Nenhuma;
        /// <summary>
        /// Replaced with a fresh source for each download. Closing the window cancels the one in
        /// use.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// Reentrancy flag. It keeps a second click or the `--instalar` path from starting a
        /// parallel download while one is running.
        /// </summary>
        private bool baixando;
        /// <summary>
        /// The static fallback lists are initialized before any instance exists, so these instance
        /// initializers can read them. MostrarVitrine later swaps in the server lists when they are
        /// non-empty.
        /// </summary>
        private List<Agente> agentes = AgentesPadrao;
        private List<Novidade> mapas = MapasPadrao;
        /// <summary>
        /// Index of the highlighted agent. MostrarVitrine clamps it to the new list size when the
        /// list is replaced.
        /// </summary>
        private int agenteAtual;
        /// <summary>
        /// Carousel position in cards, from 0 to `mapas.Count` inclusive. The value `Count` is the
        /// first card of the second copy, which looks the same as position 0.
        /// </summary>
        private int mapaAtual;
        /// <summary>
        /// The card width plus the spacing gives the carousel step: 200 + 14 = 214 pixels per card.
        /// </summary>
        private const double LarguraCard = 200;
        private const double EspacoCard = 14;
        /// <summary>
        /// Auto-advance timer. It moves the strip one card every 4.5 s, stops while the mouse is
        /// over the showcase or an overlay is open, and restarts on each manual move.
        /// </summary>
        private readonly DispatcherTimer timerCarrossel = new DispatcherTimer { Interval = TimeSpan.FromSeconds(4.5) };

        public MainWindow()
        {
            this.InitializeComponent();
            // Every tick advances exactly one card forward.
            timerCarrossel.Tick += delegate { MoverCarrossel(1); };
            // Start-up waits for Loaded so that the named elements exist and the window is on
            // screen before any text or images are set.
            this.Loaded += async delegate { await Iniciar(); };
        }

        /// <summary>
        /// Builds the window from saved state, then decides the action in stages. If there is no
        /// server, it offers play or a message. If the manifest fails, it offers play or retry. If
        /// the launcher is outdated, it self-updates and restarts. Otherwise DecidirAcao chooses
        /// the action. The retry button calls this again, which recreates the helper and redoes
        /// every step.
        /// </summary>
        private async Task Iniciar()
        {
            // Housekeeping from a previous self-update runs before anything else touches the
            // launcher files.
            Atualizador.LimparLauncherVelho();
            atu = new Atualizador(LerBaseUrl());
            // The language must be set before MontarIdiomas and AplicarTextos so that the first
            // labels appear in the saved language. An empty saved value falls back to Portuguese.
            Textos.Idioma = string.IsNullOrEmpty(atu.Estado.Idioma) ? "pt" : atu.Estado.Idioma;
            // Setting this fires ChkFechar_Mudou. `atu` already exists here, so that handler saves
            // the same value back.
            this.ChkFechar.IsChecked = atu.Estado.FecharAoJogar;
            // NickDoJogo returns either null or non-blank text, so the one-character substring
            // below cannot fail on an empty string.
            string nick = NickDoJogo() ?? "Jogador FNA";
            this.TxtNick.Text = nick;
            this.TxtContaNick.Text = nick;
            this.TxtInicial.Text = nick.Substring(0, 1).ToUpperInvariant();
            MontarIdiomas();
            AplicarTextos();
            // Shows the built-in agents and maps right away, so the window is filled while the
            // manifest is still downloading.
            MostrarVitrine(null);
            AtualizarRodape();
            // Command-line flags that open a panel or switch language are applied now, after the
            // base screen is built.
            AbrirTelaDeTeste();

            // Without a configured server no manifest can be fetched. An installed game is still
            // playable, and passing a null title hides the update card.
            if (!atu.Configurado)
            {
                if (atu.JogoInstalado)
                    Mostrar(Acao.Jogar, null, null, null);
                else
                    Mostrar(Acao.Nenhuma, "SERVIDOR NÃO CONFIGURADO",
                        "Ainda não há onde baixar o jogo", "Configure o endereço do servidor no launcher.json.");
                return;
            }

            Mostrar(Acao.Nenhuma, "PROCURANDO ATUALIZAÇÕES", "Conectando…",
                "Conferindo se há uma versão nova do FNA.");
            try
            {
                // The helper fills `atu.Remoto` here. Every later use of `Remoto` depends on this
                // having succeeded.
                await atu.BaixarManifesto(CancellationToken.None);
            }
            catch (Exception ex)
            {
                App.Registrar("manifesto", ex);
                // Offline with a local install, the action becomes Jogar so the user can still
                // play. Without an install, only Retry makes sense.
                if (atu.JogoInstalado)
                    Mostrar(Acao.Jogar, "SEM CONEXÃO", "Não deu para procurar atualização",
                        "Você pode jogar a versão instalada. No online, todos precisam da mesma versão.");
                else
                    Mostrar(Acao.TentarDeNovo, "SEM CONEXÃO", "Não deu para conectar",
                        "Confira sua internet e tente de novo.");
                return;
            }

            // Replaces the defaults with the server's agents and maps. Each list falls back
            // separately when the server sends it empty.
            MostrarVitrine(atu.Remoto.Vitrine);

            if (atu.LauncherDesatualizado)
            {
                Mostrar(Acao.Nenhuma, "LAUNCHER NOVO", "Atualizando o launcher…", "Só um instante.");
                try
                {
                    string novo = await atu.AtualizarLauncher(CancellationToken.None);
                    // Restarts into the new launcher with the same arguments. `Skip(1)` drops the
                    // executable path, and each argument is quoted so values with spaces survive
                    // the join.
                    Process.Start(novo, string.Join(" ", Environment.GetCommandLineArgs().Skip(1).Select(a => "\"" + a + "\"")));
                    // Return and shut down so this old instance stops. If the self-update throws,
                    // the code below logs it and continues with the current launcher.
                    Application.Current.Shutdown();
                    return;
                }
                catch (Exception ex)
                {
                    App.Registrar("launcher novo", ex);
                }
            }

            await DecidirAcao();

            // The `--instalar` flag starts the download immediately, but only when the manifest
            // says an update is needed. The click handler ignores its arguments, so nulls are
            // passed.
            if (Array.IndexOf(Environment.GetCommandLineArgs(), "--instalar") >= 0 && atu.PrecisaAtualizar)
                BotaoAcao_Click(null, null);
        }

        /// <summary>
        /// Scans every argument for flags. `--agente N` and `--detalhe N` take a number from the
        /// next argument. `--ajustes` opens settings, `--rolar` scrolls settings to the end, and
        /// `--idioma X` switches language for this session without saving it.
        /// </summary>
        private void AbrirTelaDeTeste()
        {
            string[] args = Environment.GetCommandLineArgs();
            for (var i = 0; i < args.Length; i++)
            {
                int id;
                if (args[i] == "--agente" && i + 1 < args.Length && int.TryParse(args[i + 1], out id))
                    MostrarAgente(id, false);
                int mid;
                // Only a parsed number below the map count is used to pick a card from the current
                // list.
                if (args[i] == "--detalhe" && i + 1 < args.Length && int.TryParse(args[i + 1], out mid) && mid < mapas.Count)
                    AbrirDetalhe(mapas[mid]);
                if (args[i] == "--ajustes")
                {
                    AtualizarRodape();
                    AbrirSobreposicao(this.PainelConfig);
                }
                if (args[i] == "--rolar")
                    this.Dispatcher.BeginInvoke(new Action(() => this.RolagemAjustes.ScrollToEnd()),
                        DispatcherPriority.Loaded);
                if (args[i] == "--idioma" && i + 1 < args.Length)
                {
                    Textos.Idioma = args[i + 1];
                    MontarIdiomas();
                    AplicarTextos();
                }
            }
        }

        /// <summary>
        /// Chooses between install, play and update from the manifest and the local install. For
        /// updates it first shows a placeholder, then fills in the real download size computed off
        /// the UI thread.
        /// </summary>
        private async Task DecidirAcao()
        {
            Manifesto m = atu.Remoto;
            AtualizarRodape();

            if (!atu.JogoInstalado)
            {
                // For a fresh install, the manifest totals are shown as is, with no local
                // comparison.
                Mostrar(Acao.Instalar, "INSTALAR O FNA", "Versão " + m.Versao,
                    "Download de " + Tamanho(m.DownloadTotal) + " (" + Tamanho(m.TamanhoTotal)
                    + " instalado). Depois as atualizações baixam só o que mudar.");
                return;
            }

            if (!atu.PrecisaAtualizar)
            {
                Mostrar(Acao.Jogar, null, null, null);
                return;
            }

            // The server's release notes are used when present. Otherwise a generic line is shown.
            string notas = Notas(m) ?? "Atualize para jogar com todo mundo.";
            Mostrar(Acao.Atualizar, "ATUALIZAÇÃO NOVA", "Chegou a versão " + m.Versao, notas + "\nCalculando o tamanho do download…");

            // Quanto vai baixar de verdade (só o que mudou). Calculado de fundo, sem travar a tela.
            long download = await Task.Run(() => EstimarDownload(m));
            // Another action may have been shown during the await, for example after a folder
            // change. This check keeps the late size text from overwriting that newer card.
            if (acao == Acao.Atualizar)
                this.TxtCartaoTexto.Text = notas + "\nDownload de " + Tamanho(download) + ".";
        }

        /// <summary>
        /// Returns null for missing or whitespace-only notes, so the caller's `??` fallback
        /// applies.
        /// </summary>
        private static string Notas(Manifesto m)
        {
            return !string.IsNullOrWhiteSpace(m?.Vitrine?.Notas) ? m.Vitrine.Notas : null;
        }

        /// <summary>
        /// Estimates the bytes still to download. A local file with the expected length is treated
        /// as current; only its size is compared, not its hash. Among the files that still need
        /// downloading, equal hashes are counted once. Example: two missing 10 MB files with the
        /// same hash plus one present file of the right size add up to 10 MB. This runs on a pool
        /// thread and only reads state.
        /// </summary>
        private long EstimarDownload(Manifesto m)
        {
            long total = 0;
            var vistos = new HashSet<string>();
            foreach (var arq in m.Arquivos)
            {
                // Manifest paths use forward slashes. They are turned into Windows separators
                // under the game folder.
                string caminho = Path.Combine(atu.Estado.PastaJogo, arq.Caminho.Replace('/', '\\'));
                if (File.Exists(caminho) && new FileInfo(caminho).Length == arq.Tamanho) continue;
                if (!vistos.Add(arq.Sha256)) continue;  // conteúdo repetido baixa uma vez só
                total += arq.TamanhoDownload;
            }
            return total;
        }

        /// <summary>
        /// `async void` because it is an event handler. It dispatches on the current action, and
        /// `Nenhuma` does nothing.
        /// </summary>
        private async void BotaoAcao_Click(object sender, RoutedEventArgs e)
        {
            switch (acao)
            {
                case Acao.Jogar: Jogar(); break;
                case Acao.TentarDeNovo: await Iniciar(); break;
                case Acao.Instalar:
                case Acao.Atualizar: await Baixar(); break;
            }
        }

        /// <summary>
        /// Runs the full update through the helper on a background task. While it runs, the button
        /// is disabled, the play-installed link is hidden and the progress panel is shown. On
        /// success the action becomes Jogar. On failure the error is logged and the install or
        /// update action is offered again. The finally block re-enables the button and clears the
        /// flag on both paths.
        /// </summary>
        private async Task Baixar()
        {
            if (baixando) return;
            // Checks for a running game process before changing any state. Downloading while the
            // game is open is refused with a message.
            if (JogoAberto())
            {
                MessageBox.Show(this, Textos.T("fecheJogo"), "FNA Launcher", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            baixando = true;
            cts = new CancellationTokenSource();
            BotaoAcao.IsEnabled = false;
            LinkJogarInstalada.Visibility = Visibility.Collapsed;
            PainelProgresso.Visibility = Visibility.Visible;
            // Created on the UI thread, so each report is marshalled back there and can touch
            // controls directly.
            var prog = new Progress<Progresso>(p =>
            {
                // The bar width is the track width times the fraction. Example: a 400 px track at
                // 0.25 gives 100 px. `Math.Max` keeps it from going negative.
                BarraProgresso.Width = Math.Max(0, ((FrameworkElement)BarraProgresso.Parent).ActualWidth * p.Fracao);
                string rapido = p.Velocidade > 0 ? "  ·  " + Tamanho((long)p.Velocidade) + "/s" : "";
                // The stage names are compared as exact strings, so they must match what the
                // helper reports. Any other stage is shown as its name followed by an ellipsis.
                TxtProgresso.Text = p.Etapa == "Baixando"
                    ? "Baixando " + Tamanho(p.Feito) + " de " + Tamanho(p.Total) + rapido
                    : p.Etapa == "Conferindo arquivos"
                        ? string.Format("Conferindo arquivos… {0:P0}", p.Fracao)
                        : p.Etapa + "…";
                TxtAcao.Text = p.Etapa == "Baixando" ? string.Format("{0:P0}", p.Fracao) : Textos.T("aguarde");
            });

            try
            {
                await Task.Run(() => atu.Atualizar(prog, cts.Token));
                PainelProgresso.Visibility = Visibility.Collapsed;
                AtualizarRodape();
                Mostrar(Acao.Jogar, null, null, null);
            }
            catch (Exception ex)
            {
                App.Registrar("atualizar", ex);
                PainelProgresso.Visibility = Visibility.Collapsed;
                // After a failure, a game that is now installed gets the update action and a
                // missing game gets install, so the next click runs Baixar again.
                Mostrar(atu.JogoInstalado ? Acao.Atualizar : Acao.Instalar,
                    "NÃO DEU CERTO", "A atualização parou", "Clique para continuar de onde parou. (" + ex.Message + ")");
            }
            finally
            {
                BotaoAcao.IsEnabled = true;
                baixando = false;
            }
        }

        /// <summary>
        /// Starts the game executable from the game folder with that folder as the working
        /// directory, then closes or minimizes the launcher according to the saved setting. If the
        /// executable is missing, only a message is shown.
        /// </summary>
        private void Jogar()
        {
            string exe = Path.Combine(atu.Estado.PastaJogo, "FNA.exe");
            if (!File.Exists(exe))
            {
                MessageBox.Show(this, "O jogo não foi encontrado em:\n" + atu.Estado.PastaJogo, "FNA Launcher");
                return;
            }
            Process.Start(new ProcessStartInfo(exe)
            {
                WorkingDirectory = atu.Estado.PastaJogo,
                UseShellExecute = true,
            });
            if (atu.Estado.FecharAoJogar) Close();
            else WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Any running process with the game's executable name counts as open.
        /// </summary>
        private static bool JogoAberto()
        {
            return Process.GetProcessesByName("FNA").Length > 0;
        }

        private void JogarInstalada_Click(object sender, MouseButtonEventArgs e) { Jogar(); }

        /// <summary>
        /// Sets the current action and refreshes everything that depends on it: the card, the
        /// button label and icon, the play-installed link and the status line. A null or empty
        /// title hides the card.
        /// </summary>
        private void Mostrar(Acao a, string selo, string titulo, string texto)
        {
            acao = a;
            this.CartaoAtualizacao.Visibility = string.IsNullOrEmpty(titulo) ? Visibility.Collapsed : Visibility.Visible;
            this.TxtCartaoSelo.Text = selo ?? "";
            this.TxtCartaoTitulo.Text = titulo ?? "";
            this.TxtCartaoTexto.Text = texto ?? "";
            // `Hidden` rather than `Collapsed` keeps the button's space in the layout when there
            // is no action.
            this.BotaoAcao.Visibility = a == Acao.Nenhuma ? Visibility.Hidden : Visibility.Visible;

            switch (a)
            {
                case Acao.Jogar:
                    TxtAcao.Text = Textos.T("jogar");
                    // Each action has its own icon path. Jogar uses a filled shape, while retry
                    // and install/update use stroked outlines, so Fill and Stroke are swapped
                    // between the branches.
                    IconeAcao.Data = Geometry.Parse("M2,0 L14,8 2,16 Z");
                    IconeAcao.Fill = Brushes.White;
                    IconeAcao.Stroke = null;
                    break;
                case Acao.TentarDeNovo:
                    TxtAcao.Text = Textos.T("tentar");
                    IconeAcao.Data = Geometry.Parse("M14,8 A6,6 0 1 1 8,2 M8,0 L11,2 8,4");
                    IconeAcao.Fill = null;
                    IconeAcao.Stroke = Brushes.White;
                    IconeAcao.StrokeThickness = 2.2;
                    break;
                default:
                    TxtAcao.Text = Textos.T(a == Acao.Instalar ? "instalar" : "atualizar");
                    IconeAcao.Data = Geometry.Parse("M8,0 V11 M3,7 L8,12 13,7 M1,15 H15");
                    IconeAcao.Fill = null;
                    IconeAcao.Stroke = Brushes.White;
                    IconeAcao.StrokeThickness = 2.2;
                    break;
            }

            // While another action is offered, the installed copy can still be launched from this
            // link. The null check covers calls made before the helper exists.
            LinkJogarInstalada.Visibility = a != Acao.Jogar && atu != null && atu.JogoInstalado
                ? Visibility.Visible : Visibility.Collapsed;

            bool jogar = a == Acao.Jogar;
            // The status text is chosen in this order: ready, no connection, not installed, needs
            // update. Any other case is left empty. Only Jogar uses green and shows the icon.
            this.TxtStatus.Text = jogar ? Textos.T("pronto")
                : a == Acao.TentarDeNovo ? Textos.T("semConexao")
                : (atu != null && !atu.JogoInstalado) ? Textos.T("naoInstalado")
                : a == Acao.Atualizar ? Textos.T("precisaAtualizar") : "";
            var cor = jogar ? (Brush)FindResource("Verde") : (Brush)FindResource("VermelhoClaro");
            this.TxtStatus.Foreground = cor;
            this.IconeStatus.Stroke = cor;
            this.IconeStatus.Visibility = jogar ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Refreshes the version, folder and about lines from the helper. A null installed version
        /// shows the not-installed label.
        /// </summary>
        private void AtualizarRodape()
        {
            string v = atu.VersaoInstalada;
            TxtVersao.Text = v != null ? Textos.T("versao") + " " + v : "";
            TxtPasta.Text = atu.Estado.PastaJogo;
            TxtSobre.Text = "Launcher v" + Atualizador.VersaoLauncher + " · "
                          + (v != null ? "Jogo " + v : Textos.T("naoInstalado")) + " · FentaLor Developers";
        }

        /// <summary>
        /// Rebuilds the agent picker and the map carousel from the server showcase. Each list falls
        /// back to the built-in one when the showcase is null or the list is null or empty, so both
        /// lists always have at least one item. It also resets the carousel to the first card and
        /// restarts the timer.
        /// </summary>
        private void MostrarVitrine(Vitrine v)
        {
            agentes = v != null && v.Agentes != null && v.Agentes.Count > 0 ? v.Agentes : AgentesPadrao;
            mapas = v != null && v.Novidades != null && v.Novidades.Count > 0 ? v.Novidades : MapasPadrao;

            TxtSelo.Text = v?.Selo ?? Textos.T("betaFechado");
            TxtSelo2.Text = agentes.Count + " " + Textos.T("agentes");

            Agentes.Children.Clear();
            for (int i = 0; i < agentes.Count; i++)
                Agentes.Children.Add(BotaoAgente(i));
            // The previous index is clamped to the new list size. Both lists are non-empty, so the
            // result is at least 0.
            agenteAtual = Math.Min(agenteAtual, agentes.Count - 1);
            MostrarAgente(agenteAtual, false);

            // fita sem fim: lista repetida duas vezes e, ao chegar no fim da primeira, volta de repente
            Faixa.Children.Clear();
            Pontos.Children.Clear();
            // The cards are added twice, so the strip can slide past the last card into an
            // identical copy before jumping back.
            for (int rep = 0; rep < 2; rep++)
                foreach (Novidade n in mapas)
                    Faixa.Children.Add(CardMapa(n));
            // One dot per distinct map, not per card on the strip.
            for (int i = 0; i < mapas.Count; i++)
                Pontos.Children.Add(new Ellipse { Width = 6, Height = 6, Margin = new Thickness(0, 0, 5, 0),
                    Fill = new SolidColorBrush(Color.FromArgb(85, 255, 255, 255)) });
            mapaAtual = 0;
            Canvas.SetLeft(Faixa, 0);
            MarcarPonto();
            timerCarrossel.Start();
        }

        /// <summary>
        /// Builds one agent button: a coloured ring around a round portrait, with the name and
        /// class below. The index is stored in Tag so the click handler knows which agent to show.
        /// </summary>
        private UIElement BotaoAgente(int i)
        {
            Agente a = agentes[i];
            var caixa = new StackPanel { Width = 78, Margin = new Thickness(0, 0, 6, 0), Cursor = Cursors.Hand, Tag = i,
                Background = Brushes.Transparent };
            var anel = new Border { Width = 58, Height = 58, CornerRadius = new CornerRadius(29),
                BorderThickness = new Thickness(2.5), BorderBrush = CorDe(a.Cor), Padding = new Thickness(2),
                HorizontalAlignment = HorizontalAlignment.Center };
            var mascara = new Border { CornerRadius = new CornerRadius(25), ClipToBounds = true,
                Background = new SolidColorBrush(Color.FromRgb(34, 36, 42)) };
            var img = new Image { Source = Imagem(a.Rosto), Stretch = Stretch.UniformToFill };
            // The clip radius matches the inner space of the ring: 58 minus 2×2.5 border minus 2×2
            // padding leaves 49 px, or 24.5 from the centre.
            img.Clip = new EllipseGeometry(new Point(24.5, 24.5), 24.5, 24.5);
            mascara.Child = img;
            anel.Child = mascara;
            caixa.Children.Add(anel);
            caixa.Children.Add(new TextBlock { Text = (a.Nome ?? "").ToUpperInvariant(), Foreground = Brushes.White,
                FontSize = 12, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 6, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis });
            caixa.Children.Add(new TextBlock { Text = a.Classe ?? "", Foreground = CorDe(a.Cor),
                FontSize = 9.5, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });

            caixa.MouseLeftButtonUp += delegate { MostrarAgente((int)caixa.Tag, true); };
            caixa.MouseEnter += delegate { if ((int)caixa.Tag != agenteAtual) anel.Opacity = 1; };
            return caixa;
        }

        /// <summary>
        /// Highlights agent `i` in the picker and fills the headline, subtitle, description and
        /// art. An index outside the list is ignored. With `animar` false the art is swapped
        /// instantly; otherwise it cross-fades and the title block slides down and fades in.
        /// </summary>
        private void MostrarAgente(int i, bool animar)
        {
            if (i < 0 || i >= agentes.Count) return;
            agenteAtual = i;
            Agente a = agentes[i];

            // destaca o agente do carrossel: os outros perdem a borda vermelha e escurecem
            for (int j = 0; j < Agentes.Children.Count; j++)
            {
                // The picker's children are expected to be the panels built by BotaoAgente, with
                // the ring Border as their first child. Anything else is skipped.
                var caixa = Agentes.Children[j] as StackPanel;
                if (caixa == null) continue;
                var anel = caixa.Children[0] as Border;
                if (anel == null) continue;
                bool atual = j == i;
                anel.Opacity = atual ? 1 : 0.55;
                anel.Effect = atual ? new DropShadowEffect
                {
                    Color = Color.FromRgb(214, 31, 38), BlurRadius = 18, ShadowDepth = 0, Opacity = 0.9,
                } : null;
                anel.BorderBrush = atual ? (Brush)FindResource("Vermelho") : CorDe(agentes[j].Cor);
                caixa.Opacity = atual ? 1 : 0.78;
            }

            TxtTitulo1.Text = a.Titulo1 ?? "";
            TxtTitulo2.Text = a.Titulo2 ?? "";
            TxtSubtitulo.Text = a.Subtitulo ?? "";
            TxtDescricao.Text = a.Descricao ?? "";
            // Missing or unloadable art falls back to the default agent image.
            ImageSource novaArte = Imagem(a.Arte) ?? Imagem("Agente_Padrao.jpg");

            if (!animar)
            {
                ArteA.Source = novaArte;
                ArteA.Opacity = 1;
                ArteB.Opacity = 0;
                return;
            }

            // For the cross-fade, B takes the old image at full opacity while A receives the new
            // one. Then A fades in and B fades out over the same 380 ms.
            ArteB.Source = ArteA.Source;
            ArteB.Opacity = 1;
            ArteA.Source = novaArte;
            ArteA.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(380)));
            ArteB.BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(380)));

            var descer = new TranslateTransform();
            BlocoTitulo.RenderTransform = descer;
            descer.BeginAnimation(TranslateTransform.YProperty,
                new DoubleAnimation(12, 0, TimeSpan.FromMilliseconds(320)) { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
            BlocoTitulo.BeginAnimation(OpacityProperty, new DoubleAnimation(0.2, 1, TimeSpan.FromMilliseconds(320)));
        }

        /// <summary>
        /// Builds one 200×116 map card: the image, a gradient that darkens toward the bottom so the
        /// text stays readable, and a tag and title pinned to the bottom. Hover zooms the image to
        /// 1.07 and back over 220 ms, and a click opens the card's detail or link.
        /// </summary>
        private UIElement CardMapa(Novidade n)
        {
            const double alt = 116;
            var card = new Grid { Width = LarguraCard, Height = alt, Margin = new Thickness(0, 0, EspacoCard, 0), Cursor = Cursors.Hand };
            var borda = new Border { CornerRadius = new CornerRadius(9), ClipToBounds = true,
                BorderBrush = new SolidColorBrush(Color.FromArgb(56, 255, 255, 255)), BorderThickness = new Thickness(1) };
            var camadas = new Grid();
            var img = new Image { Source = Imagem(n.Imagem), Stretch = Stretch.UniformToFill, RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = new ScaleTransform(1, 1) };
            camadas.Children.Add(img);
            camadas.Children.Add(new Border { Background = new LinearGradientBrush(Color.FromArgb(0, 0, 0, 0), Color.FromArgb(240, 8, 9, 12), 90) });

            var texto = new StackPanel { VerticalAlignment = VerticalAlignment.Bottom, Margin = new Thickness(11, 0, 11, 9) };
            texto.Children.Add(new Border { HorizontalAlignment = HorizontalAlignment.Left, CornerRadius = new CornerRadius(3),
                Background = (Brush)FindResource("Vermelho"), Padding = new Thickness(6, 1, 6, 1),
                Child = new TextBlock { Text = n.Etiqueta ?? "", Foreground = Brushes.White, FontSize = 10, FontWeight = FontWeights.Bold } });
            texto.Children.Add(new TextBlock { Text = n.Titulo ?? "", Foreground = Brushes.White, FontSize = 14,
                FontWeight = FontWeights.Bold, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            camadas.Children.Add(texto);

            borda.Child = camadas;
            card.Children.Add(borda);

            card.MouseEnter += delegate { ((ScaleTransform)img.RenderTransform).BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1.07, TimeSpan.FromMilliseconds(220))); };
            card.MouseEnter += delegate { ((ScaleTransform)img.RenderTransform).BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1.07, TimeSpan.FromMilliseconds(220))); };
            card.MouseLeave += delegate { ((ScaleTransform)img.RenderTransform).BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(220))); };
            card.MouseLeave += delegate { ((ScaleTransform)img.RenderTransform).BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(1, TimeSpan.FromMilliseconds(220))); };
            card.MouseLeftButtonUp += delegate { AbrirDetalhe(n); };
            return card;
        }

        // Carrossel em fita sem fim: anda card a card; chegando no começo da segunda cópia da
        // lista, volta de repente para o mesmo ponto da primeira (e o contrário ao voltar) e continua deslizando.
        private void MoverCarrossel(int dir)
        {
            // The map list is always non-empty after MostrarVitrine, but this guard keeps the step
            // maths from running on an empty list.
            if (mapas.Count == 0) return;
            double passo = LarguraCard + EspacoCard;
            int alvo = mapaAtual + dir;
            // Moving past the start of the second copy: the strip is put back at 0, where it looks
            // the same. Then it slides from 0 to card 1. Example with 6 maps: from position 6, the
            // target 7 becomes 0 to 1, animating from 0 to −214 px.
            if (alvo > mapas.Count)
            {
                Canvas.SetLeft(Faixa, 0);
                // Clearing the running animation lets the local value set here take effect;
                // otherwise the animation's held value would keep the strip where it was.
                Faixa.BeginAnimation(Canvas.LeftProperty, null);
                Canvas.SetLeft(Faixa, 0);
                mapaAtual = 0;
                alvo = 1;
            }
            // Moving back from 0: the strip jumps to the identical second copy at `−step × Count`,
            // then slides one card left. With 6 maps it animates from −1284 to −1070 px, ending at
            // position 5.
            if (alvo < 0)
            {
                Faixa.BeginAnimation(Canvas.LeftProperty, null);
                Canvas.SetLeft(Faixa, -passo * mapas.Count);
                mapaAtual = mapas.Count;
                alvo = mapas.Count - 1;
            }
            var deslizar = new DoubleAnimation(-passo * mapaAtual, -passo * alvo, TimeSpan.FromMilliseconds(520))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut }
            };
            mapaAtual = alvo;
            Faixa.BeginAnimation(Canvas.LeftProperty, deslizar);
            MarcarPonto();
        }

        /// <summary>
        /// Position `Count` shows the same card as 0, so the modulo makes the first dot light up
        /// for both. The active dot is widened to 16 px and painted red.
        /// </summary>
        private void MarcarPonto()
        {
            int atual = mapas.Count > 0 ? mapaAtual % mapas.Count : 0;
            for (int i = 0; i < Pontos.Children.Count; i++)
            {
                if (!(Pontos.Children[i] is Ellipse p)) continue;
                bool on = i == atual;
                p.Width = on ? 16 : 6;
                p.Fill = on ? (Brush)FindResource("Vermelho") : new SolidColorBrush(Color.FromArgb(85, 255, 255, 255));
            }
        }

        /// <summary>
        /// A manual move restarts the timer, so the next automatic advance waits a full interval.
        /// </summary>
        private void CarrosselAvancar_Click(object sender, RoutedEventArgs e) { MoverCarrossel(1); timerCarrossel.Stop(); timerCarrossel.Start(); }
        private void CarrosselVoltar_Click(object sender, RoutedEventArgs e) { MoverCarrossel(-1); timerCarrossel.Stop(); timerCarrossel.Start(); }
        private void Vitrine_MouseEnter(object sender, MouseEventArgs e) { timerCarrossel.Stop(); }
        private void Vitrine_MouseLeave(object sender, MouseEventArgs e) { timerCarrossel.Start(); }

        /// <summary>
        /// A card with a link opens it in the default browser, but only for http or https
        /// addresses, and launch errors are ignored. A card with any non-empty link never opens the
        /// detail panel. Without a link, the detail panel is filled from the card and shown.
        /// </summary>
        private void AbrirDetalhe(Novidade n)
        {
            if (!string.IsNullOrEmpty(n.Link))
            {
                if (n.Link.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || n.Link.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    try { Process.Start(new ProcessStartInfo(n.Link) { UseShellExecute = true }); } catch { }
                }
                return;
            }
            DetalheImagem.Source = Imagem(n.Imagem);
            DetalheEtiqueta.Text = n.Etiqueta ?? "";
            DetalheTitulo.Text = n.Titulo ?? "";
            DetalheTexto.Text = n.Descricao ?? "";
            AbrirSobreposicao(PainelDetalhe);
        }

        /// <summary>
        /// Opening an overlay pauses the carousel and blurs the content behind it, then fades the
        /// panel in over 180 ms.
        /// </summary>
        private void AbrirSobreposicao(FrameworkElement painel)
        {
            timerCarrossel.Stop();
            Conteudo.Effect = new BlurEffect { Radius = 14 };
            painel.Visibility = Visibility.Visible;
            painel.BeginAnimation(OpacityProperty, new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(180)));
        }

        /// <summary>
        /// Two overlays can be open at once, so the blur is removed and the timer restarted only
        /// once neither the detail nor the settings panel is visible.
        /// </summary>
        private void FecharSobreposicao(FrameworkElement painel)
        {
            painel.Visibility = Visibility.Collapsed;
            if (PainelDetalhe.Visibility != Visibility.Visible && PainelConfig.Visibility != Visibility.Visible)
            {
                Conteudo.Effect = null;
                timerCarrossel.Start();
            }
        }

        private void FecharDetalhe_Click(object sender, RoutedEventArgs e) { FecharSobreposicao(PainelDetalhe); }
        private void FundoDetalhe_Click(object sender, MouseButtonEventArgs e) { FecharSobreposicao(PainelDetalhe); }
        /// <summary>
        /// Marking the event handled stops it from bubbling to parent elements, such as a
        /// background that closes the panel.
        /// </summary>
        private void Engolir_Click(object sender, MouseButtonEventArgs e) { e.Handled = true; }

        private void Config_Click(object sender, RoutedEventArgs e)
        {
            AtualizarRodape();
            AbrirSobreposicao(PainelConfig);
        }

        private void Idioma_Click(object sender, RoutedEventArgs e) { Config_Click(sender, e); }
        private void FecharConfig_Click(object sender, RoutedEventArgs e) { FecharSobreposicao(PainelConfig); }

        /// <summary>
        /// Rebuilds the three language buttons and highlights the current one. A click stores the
        /// code in the saved state, rebuilds the buttons and refreshes every translated text. It
        /// then redraws the current action with the card's current contents so the button and
        /// status labels are translated too.
        /// </summary>
        private void MontarIdiomas()
        {
            Idiomas.Children.Clear();
            foreach (var x in new[] { new { C = "pt", N = "Português" }, new { C = "en", N = "English" }, new { C = "es", N = "Español" } })
            {
                bool atual = Textos.Idioma == x.C;
                var botao = new Border { CornerRadius = new CornerRadius(6), Padding = new Thickness(18, 9, 18, 9),
                    Cursor = Cursors.Hand, Tag = x.C,
                    Background = atual ? (Brush)FindResource("Vermelho") : Brushes.Transparent,
                    Child = new TextBlock { Text = x.N, Foreground = atual ? Brushes.White : new SolidColorBrush(Color.FromRgb(181, 186, 193)), FontSize = 14, FontWeight = FontWeights.Bold } };
                // The code comes from Tag on the captured button, so each handler applies its own
                // language.
                botao.MouseLeftButtonUp += delegate
                {
                    Textos.Idioma = (string)botao.Tag;
                    atu.Estado.Idioma = Textos.Idioma;
                    atu.SalvarEstado();
                    MontarIdiomas();
                    AplicarTextos();
                    AtualizarRodape();
                    Mostrar(acao, TxtCartaoSelo.Text, TxtCartaoTitulo.Text, TxtCartaoTexto.Text);
                    TxtSelo2.Text = agentes.Count + " " + Textos.T("agentes");
                };
                Idiomas.Children.Add(botao);
            }
        }

        /// <summary>
        /// Applies the translated label for every static control in the current language.
        /// </summary>
        private void AplicarTextos()
        {
            TxtAbaInicio.Text = Textos.T("inicio");
            TxtMapas.Text = Textos.T("mapas");
            TxtBetaLiberado.Text = Textos.T("betaLiberado");
            TxtJogarInstalada.Text = Textos.T("jogarInstalada");
            TxtAjustes.Text = Textos.T("ajustes");
            TxtPastaTitulo.Text = Textos.T("pasta");
            TxtPastaSub.Text = Textos.T("pastaSub");
            BtnTrocarPasta.Content = Textos.T("trocarPasta");
            BtnAbrirPasta.Content = Textos.T("abrir");
            BtnReparar.Content = Textos.T("reparar");
            TxtRepararSub.Text = Textos.T("repararSub");
            TxtIdiomaTitulo.Text = Textos.T("idioma");
            TxtIdiomaSub.Text = Textos.T("idiomaSub");
            TxtContaTitulo.Text = Textos.T("conta");
            TxtContaFrase.Text = Textos.T("contaFrase");
            TxtContaSub.Text = Textos.T("contaSub");
            TxtChkFechar.Text = Textos.T("fecharAoJogar");
            TxtDevTitulo.Text = Textos.T("dev");
            TxtDevSub.Text = Textos.T("devSub");
            // A badge sent by the server is kept as is. Only the built-in badge is translated.
            if (atu?.Remoto?.Vitrine?.Selo == null)
                TxtSelo.Text = Textos.T("betaFechado");
        }

        /// <summary>
        /// Lets the user pick a new game folder. The installed version, file list and hash cache
        /// describe the old folder, so they are cleared and saved along with the new path.
        /// Cancelling the dialog leaves everything unchanged.
        /// </summary>
        private void TrocarPasta_Click(object sender, RoutedEventArgs e)
        {
            var janela = new System.Windows.Forms.FolderBrowserDialog
            {
                Description = Textos.T("pastaSub"),
                SelectedPath = atu.Estado.PastaJogo,
                ShowNewFolderButton = true,
            };
            using (janela)
            {
                if (janela.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
                // A trailing backslash is trimmed so that path joins and comparisons see one form
                // of the folder.
                atu.Estado.PastaJogo = janela.SelectedPath.TrimEnd('\\');
                atu.Estado.VersaoInstalada = null;
                atu.Estado.Arquivos = new List<string>();
                atu.Estado.Cache = new List<CacheHash>();
                atu.SalvarEstado();
            }
            AtualizarRodape();
            // With a manifest loaded, the action is recomputed for the new folder. Without one,
            // the choice is only between play and no action.
            if (atu.Remoto != null) DecidirAcao();
            else Mostrar(atu.JogoInstalado ? Acao.Jogar : Acao.Nenhuma, null, null, null);
        }

        private void AbrirPasta_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The folder is created first so the file explorer can open it even before
                // anything has been installed.
                Directory.CreateDirectory(atu.Estado.PastaJogo);
                Process.Start("explorer.exe", "\"" + atu.Estado.PastaJogo + "\"");
            }
            catch { }
        }

        /// <summary>
        /// Closes settings and runs the same download path as the main button. That path needs the
        /// manifest, so without one only a message is shown.
        /// </summary>
        private async void Verificar_Click(object sender, RoutedEventArgs e)
        {
            FecharSobreposicao(PainelConfig);
            if (atu.Remoto == null)
            {
                MessageBox.Show(this, "Sem conexão com o servidor de atualização.", "FNA Launcher");
                return;
            }
            await Baixar();
        }

        private void ChkFechar_Mudou(object sender, RoutedEventArgs e)
        {
            // Returns early when the event fires before Iniciar has created the helper.
            if (atu == null) return;
            atu.Estado.FecharAoJogar = ChkFechar.IsChecked == true;
            atu.SalvarEstado();
        }

        /// <summary>
        /// Converts a colour string into a brush. An empty value uses a default grey string, and an
        /// unparsable one falls back to the built-in gray brush.
        /// </summary>
        private static Brush CorDe(string hex)
        {
            try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(string.IsNullOrEmpty(hex) ? "#B0B6BF" : hex)); }
            catch { return Brushes.Gray; }
        }

        /// <summary>
        /// Names starting with "http" load from that address; other names load from the
        /// application's Imagens resources. `OnLoad` caches the decoded image. Any failure, as well
        /// as an empty name, returns null, and callers treat null as "no image".
        /// </summary>
        private static ImageSource Imagem(string nome)
        {
            try
            {
                if (string.IsNullOrEmpty(nome)) return null;
                Uri uri = nome.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                    ? new Uri(nome)
                    : new Uri("pack://application:,,,/Imagens/" + nome);
                var bi = new BitmapImage();
                bi.BeginInit();
                bi.UriSource = uri;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();
                return bi;
            }
            catch { return null; }
        }

        /// <summary>
        /// Formats a byte count with binary units. Below 1 MiB it uses whole KB, below 1 GiB whole
        /// MB, and above that GB with two decimals. Examples: 1536 gives "2 KB", 5242880 gives "5
        /// MB", and 0 gives "0 KB". A negative count gives "?". The decimal separator follows the
        /// current culture.
        /// </summary>
        private static string Tamanho(long b)
        {
            if (b < 0) return "?";
            if (b >= 1024L * 1024 * 1024) return (b / (1024.0 * 1024 * 1024)).ToString("0.00") + " GB";
            if (b >= 1024L * 1024) return (b / (1024.0 * 1024)).ToString("0") + " MB";
            return (b / 1024.0).ToString("0") + " KB";
        }

        /// <summary>
        /// Resolves the server address in this order: a `--base` argument, then a non-empty
        /// `BaseUrl` in launcher.json next to the executable, then the default. A missing or
        /// unreadable config file is ignored.
        /// </summary>
        private static string LerBaseUrl()
        {
            string[] args = Environment.GetCommandLineArgs();
            // The loop stops one short of the end so that a value always follows `--base`.
            for (var i = 0; i < args.Length - 1; i++)
                if (args[i] == "--base") return args[i + 1];
            try
            {
                string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launcher.json");
                if (File.Exists(cfg))
                {
                    var c = Json.Ler<ConfigLauncher>(File.ReadAllText(cfg));
                    if (!string.IsNullOrEmpty(c?.BaseUrl)) return c.BaseUrl;
                }
            }
            catch { }
            return BaseUrlPadrao;
        }

        /// <summary>
        /// Reads the player's nickname from the game's settings under the current user's registry
        /// key. A value name may carry an `_h` suffix, so everything from the last `_h` is dropped
        /// before the name is matched. The value is decoded as UTF-8 with trailing NULs removed.
        /// Any error or absence returns null.
        /// </summary>
        private static string NickDoJogo()
        {
            try
            {
                using (var chave = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\FentaLor_Desenvolver\FNA"))
                {
                    if (chave == null) return null;
                    foreach (var nome in chave.GetValueNames())
                    {
                        string limpo = nome.Contains("_h") ? nome.Substring(0, nome.LastIndexOf("_h", StringComparison.Ordinal)) : nome;
                        if (!limpo.EndsWith("authentication.player_name", StringComparison.OrdinalIgnoreCase)) continue;
                        byte[] bytes = chave.GetValue(nome) as byte[];
                        if (bytes == null) continue;
                        string txt = System.Text.Encoding.UTF8.GetString(bytes).TrimEnd('\0');
                        int cerquilha = txt.LastIndexOf('#');
                        // The text after the last '#' is cut when '#' is not the first character.
                        // For example, "Ana#1234" becomes "Ana".
                        if (cerquilha > 0) txt = txt.Substring(0, cerquilha);
                        if (!string.IsNullOrWhiteSpace(txt)) return txt;
                    }
                }
            }
            catch { }
            return null;
        }

        private void Instagram_Click(object sender, RoutedEventArgs e) { AbrirLink("https://instagram.com/fentalor_dev"); }
        private void YouTube_Click(object sender, RoutedEventArgs e) { AbrirLink("https://www.youtube.com/@dalmevia"); }

        /// <summary>
        /// Opens an address in the default handler. Launch errors are ignored.
        /// </summary>
        private static void AbrirLink(string url)
        {
            try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); }
            catch { }
        }

        private void Topo_Arrastar(object sender, MouseButtonEventArgs e)
        {
            // `DragMove` only works while the left button is held, so it is called only on a
            // press.
            if (e.ButtonState == MouseButtonState.Pressed) DragMove();
        }

        private void Minimizar_Click(object sender, RoutedEventArgs e) { WindowState = WindowState.Minimized; }
        /// <summary>
        /// Any running download is cancelled before the window closes.
        /// </summary>
        private void Fechar_Click(object sender, RoutedEventArgs e) { cts?.Cancel(); Close(); }

        /// <summary>
        /// Built-in agents, shown until a manifest supplies a non-empty list. The art and portrait
        /// names are resolved from the Imagens resources.
        /// </summary>
        private static readonly List<Agente> AgentesPadrao = new List<Agente>
        {
            new Agente { Nome = "Padrão", Classe = "AGENTE FNA", Cor = "#B0B6BF",
                Titulo1 = "A HORDA", Titulo2 = "CHEGOU", Subtitulo = "AGENTE FNA · O PRIMEIRO A ENTRAR",
                Descricao = "Uniforme azul da FNA com a bandeira do Brasil na manga. Todo agente começa aqui.",
                Arte = "Agente_Padrao.jpg", Rosto = "Rosto_Padrao.png" },
            new Agente { Nome = "Operador", Classe = "SECRETO", Cor = "#E0303A",
                Titulo1 = "LINHA DE", Titulo2 = "FRENTE", Subtitulo = "OPERADOR FNA · EXCLUSIVO DO PASSE",
                Descricao = "Uniforme tático preto com faixas vermelhas e o logo FNA no peito, nas costas e na manga.",
                Arte = "Agente_OperadorFNA.jpg", Rosto = "Rosto_OperadorFNA.png" },
            new Agente { Nome = "Patrulha", Classe = "RESTRITO", Cor = "#8847FF",
                Titulo1 = "RONDA", Titulo2 = "NOTURNA", Subtitulo = "OPERADOR · PATRULHA",
                Descricao = "Macacão de patrulha com placa no peito, ombreiras, luvas táticas, boné e fone.",
                Arte = "Agente_OperadorPatrulha.jpg", Rosto = "Rosto_OperadorPatrulha.png" },
            new Agente { Nome = "Piloto", Classe = "MILITAR", Cor = "#4B69FF",
                Titulo1 = "PRONTO PARA", Titulo2 = "DECOLAR", Subtitulo = "PILOTO · MACACÃO",
                Descricao = "Macacão leve de piloto com luvas, botas e boné. Rápido para entrar e sair da zona quente.",
                Arte = "Agente_PilotoMacacao.jpg", Rosto = "Rosto_PilotoMacacao.png" },
            new Agente { Nome = "Cyber", Classe = "SECRETO", Cor = "#E0303A",
                Titulo1 = "PROTOCOLO", Titulo2 = "CYBER", Subtitulo = "SEGURANÇA · CYBER",
                Descricao = "Macacão de segurança preto com faixas amarelas, placas brancas e capacete verde fechado.",
                Arte = "Agente_SegurancaCyber.jpg", Rosto = "Rosto_SegurancaCyber.png" },
            new Agente { Nome = "Coringa", Classe = "SECRETO", Cor = "#E0303A",
                Titulo1 = "SORRIA,", Titulo2 = "É O CAOS", Subtitulo = "SEGURANÇA · CORINGA · PASSE JOKER",
                Descricao = "O Segurança da Coleção Coringa: capacete grafite com o sorriso \"HA HA\" e faixas vermelhas.",
                Arte = "Agente_SegurancaCoringa.jpg", Rosto = "Rosto_SegurancaCoringa.png" },
        };

        /// <summary>
        /// Built-in map cards, shown until a manifest supplies a non-empty list. None of them has a
        /// link, so clicking one opens the detail panel.
        /// </summary>
        private static readonly List<Novidade> MapasPadrao = new List<Novidade>
        {
            new Novidade { Etiqueta = "MAPA", Titulo = "Blackout: a cidade apagada", Imagem = "Mapa_Blackout.jpg",
                Descricao = "Sobreviva às hordas na cidade sem luz. Compre armas no baú, junte dinheiro e aguente os mutantes e os zumbis tanque que aparecem a cada onda." },
            new Novidade { Etiqueta = "MAPA", Titulo = "Fábrica: dentro do galpão", Imagem = "Mapa_Fabrica.jpg",
                Descricao = "Duas alas de uma fábrica abandonada, ponte rolante, passarelas e portões. Corredores longos para segurar a horda de dia." },
            new Novidade { Etiqueta = "MODO", Titulo = "Multiplayer com os amigos", Imagem = "Mapa_Multiplayer.jpg",
                Descricao = "Crie uma sala e chame os amigos: Zumbi em grupo, Deathmatch, Time x Time e 1v1. Replay da morte, assistir o parceiro e granadas." },
            new Novidade { Etiqueta = "TREINO", Titulo = "Treinamento estilo CS", Imagem = "Mapa_Treino.jpg",
                Descricao = "Escolha as armas atirando nos quadros da parede, treine contra bots e duele com o seu clone. Killcam no fim de cada round." },
            new Novidade { Etiqueta = "TREINO", Titulo = "Treino de mira: 5 modos", Imagem = "Mapa_TreinoMira.jpg",
                Descricao = "Estoure as bolinhas o mais rápido que puder. Cinco modos para treinar o reflexo, a precisão e o tracking." },
            new Novidade { Etiqueta = "PASSE", Titulo = "Passe Joker: 32 níveis", Imagem = "Mapa_Passe.jpg",
                Descricao = "Skins exclusivas da Coleção Coringa, luvas, grafites, avatares e a medalha do Gold Pass. Missões diárias e semanais." },
        };
    }
}
