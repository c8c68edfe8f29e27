using System;
using System.IO;
using System.Windows;

namespace FNALauncher
{
    public partial class App : Application
    {
        // Anota no launcher.log, ao lado do estado, cada etapa que falhou. Nunca lança.
        public static void Registrar(string onde, Exception ex)
        {
            try
            {
                File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "launcher.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + onde + "] " + ex + Environment.NewLine);
            }
            catch { }
        }
    }
}
