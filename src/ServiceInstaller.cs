/*
 * Wraps two Windows system tasks. It registers or unregisters capicom.dll from the application's
 * base directory by running regsvr32 silently with no window, and it classifies the running
 * Windows release as an SOEnum value from Environment.OSVersion. The two regsvr32 methods differ
 * only in the /u switch, and both block until the child process exits. GetOs splits first on
 * platform family, then on major and minor version numbers.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Net;

namespace InstaladorCadeiaV2
{
    /// <summary>
    /// Release names returned by GetOs; Unknow is the value left in place when neither the platform
    /// nor the version numbers match a case.
    /// </summary>
    public enum SOEnum
    {
        Win7,
        Win8,
        WinVista,
        WinXp,
        Win95,
        Win98,
        WinMe,
        Win2000,
        Win2003,
        WinNT,
        Unknow
    }

    class ServiceInstaller
    {
        private Stream strResponse;
        private Stream strLocal;
        private HttpWebRequest webRequest;
        private HttpWebResponse webResponse;
        private static int PercentProgress;
        private frmInstalarCadeia formCadeia;

        public void RegisterCapicom()
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = "regsvr32";
            // The /s switch keeps regsvr32 from showing its result dialog, and the quotes keep a
            // base directory containing spaces as a single argument.
            p.StartInfo.Arguments = " /s \"" + AppDomain.CurrentDomain.BaseDirectory + "capicom.dll\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            // Blocks the calling thread until regsvr32 ends, so registration has finished by the
            // time the method returns; the exit code is not read.
            p.WaitForExit();
        }

        public void UnRegisterCapicom()
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.FileName = "regsvr32";
            // Same as RegisterCapicom except for /u, which makes regsvr32 unregister the DLL
            // instead of registering it.
            p.StartInfo.Arguments = " /u /s \"" + AppDomain.CurrentDomain.BaseDirectory + "capicom.dll\"";
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
        }
        public SOEnum GetOs()
        {
            SOEnum type = SOEnum.Unknow;
            OperatingSystem os = Environment.OSVersion;
            switch (os.Platform)
            {
                case PlatformID.Win32Windows:
                    // The 9x family is told apart by minor version alone: minor 0 gives Win95, 10
                    // gives Win98, 90 gives WinMe, and any other minor leaves Unknow.
                    switch (os.Version.Minor)
                    {
                        case 0:
                            type = SOEnum.Win95;
                            break;
                        case 10:
                            type = SOEnum.Win98;
                            break;
                        case 90:
                            type = SOEnum.WinMe;
                            break;
                    }
                    break;

                case PlatformID.Win32NT:

                    switch (os.Version.Major)
                    {
                        case 3:
                            type = SOEnum.WinNT;
                            break;
                        case 4:
                            type = SOEnum.WinNT;
                            break;
                        case 5:
                            if (os.Version.Minor == 0)
                            {
                                type = SOEnum.Win2000;
                            }
                            else if (os.Version.Minor == 1)
                            {
                                type = SOEnum.WinXp;
                            }
                            else if (os.Version.Minor == 2)
                            {
                                type = SOEnum.Win2003;
                            }
                            break;

                        case 6:
                            // Minor 0 is Vista and 1 is Windows 7; every other minor under major
                            // 6, such as 6.2 or 6.3, is reported as Win8. Majors other than 3 to 6
                            // leave Unknow.
                            if (os.Version.Minor == 0)
                            {
                                type = SOEnum.WinVista;
                            }
                            else if (os.Version.Minor == 1)
                            {
                                type = SOEnum.Win7;
                            }
                            else
                            {
                                type = SOEnum.Win8;
                            }

                            break;
                    }
                    break;
            }
            return type;
        }
    }
}
