using Microsoft.Win32;

namespace TormeLin
{
    public class Memu
    {
        /// <summary>
        /// The folder where MEmu is installed, from its uninstall entry in the registry; "" when it is
        /// not installed.
        /// </summary>
        public static string GetMemuPath()
        {
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
                using (var uninstall = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view)
                           .OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstall == null)
                        continue;
                    foreach (var name in uninstall.GetSubKeyNames())
                        using (var app = uninstall.OpenSubKey(name))
                            if ((app?.GetValue("DisplayName") as string)?.StartsWith("MEmu") == true)
                                return app.GetValue("InstallLocation") as string ?? "";
                }
            return "";
        }
    }
}
