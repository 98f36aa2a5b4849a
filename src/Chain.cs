/*
 * Holds one entry from the chain list: a display name, the file to fetch and install, and whether
 * that entry should be downloaded and installed.
 */
namespace InstaladorCadeiaV2
{
    public class Chain
    {
        private string name;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string file;

        public string File
        {
            get { return file; }
            set { file = value; }
        }
        private bool download;

        public bool Download
        {
            get { return download; }
            set { download = value; }
        }
    }
}
