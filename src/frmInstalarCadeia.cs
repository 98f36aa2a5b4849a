/*
 * Drives a one-button installer form. A click downloads a list file over HTTP into the current
 * directory and parses it into Chain entries. For each entry marked for download, it fetches the
 * certificate file, adds the self-signed certificates to the machine Root store and the rest to
 * the machine intermediate CA store, then deletes the file. All work runs on the UI thread, and
 * Application.DoEvents keeps the labels and progress bar repainting. Each helper rethrows failures
 * with its own message prefixed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;


namespace InstaladorCadeiaV2
{
    public partial class frmInstalarCadeia : Form
    {
        /// <summary>
        /// Streams for the current download, kept in fields so that Download's finally block can
        /// close whichever ones were opened.
        /// </summary>
        private Stream strResponse;
        private Stream strLocal;
        private static int PercentProgress;
        /// <summary>
        /// Its signature matches the byte-count UpdateProgress overload, so Download can pass that
        /// overload through Control.Invoke.
        /// </summary>
        private delegate void UpdateProgressCallback(Int64 BytesRead, Int64 TotalBytes, string fileName);
        private ServiceInstaller servicoInstalador = new ServiceInstaller();

        public frmInstalarCadeia()
        {
            InitializeComponent();
        }

        private void btnInstalar_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // After a successful install the same button becomes a close button, so its
                // caption decides whether this click installs or exits.
                if (btnInstalar.Text == "Fechar")
                {
                    this.Close();
                }
                else
                {
                    pnlStatus.Visible = true;
                    btnInstalar.Enabled = false;
                    // Lets the status panel and the disabled button repaint before the long
                    // install blocks the UI thread.
                    Application.DoEvents();

                    InstallCertificateChain();


                    MessageBox.Show("Cadeia de certificados V2 instalada com sucesso", "Sucesso");

                    pnlStatus.Visible = false;
                    btnInstalar.Text = "Fechar";
                    btnInstalar.Enabled = true;
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                // Restores the labels, the bar and the button to their starting state so the user
                // can click Instalar again.
                MessageBox.Show(ex.Message, "Erro");
                lblAcao.Text = "Conectando com o servidor...";
                lbProgress.Text = "0%";
                pgbProgresso.Value = 0;
                btnInstalar.Enabled = true;
                pnlStatus.Visible = false;
            }
            finally 
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Imports every certificate in the downloaded file and adds only the self-signed ones,
        /// whose issuer name equals their subject name, to the local machine's Root store. The
        /// store is opened and closed around each add.
        /// </summary>
        private void InstallCertificateRoot(string certificateName)
        {
            try
            {
                if (!System.IO.File.Exists(certificateName))
                {
                    throw new Exception("O arquivo " + certificateName + " não foi baixado.");
                }

                X509Store store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                X509Certificate2Collection collection = new X509Certificate2Collection();
                collection.Import(certificateName);
                for (int i = 0; i < collection.Count; i++)
                {
                    X509Certificate2 certificate = collection[i];
                    if (certificate.IssuerName.Name == certificate.SubjectName.Name)
                    {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(certificate);
                        store.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao instalar o certificado. " + ex.Message);
            }
        }

        /// <summary>
        /// Complements InstallCertificateRoot: from the same file it adds only certificates whose
        /// issuer differs from their subject, so each certificate in a file lands in exactly one of
        /// the two stores.
        /// </summary>
        private void InstallCertificateIntermediate(string certificateName)
        {
            try
            {
                if (!System.IO.File.Exists(certificateName))
                {
                    throw new Exception("O arquivo " + certificateName + " não foi baixado.");
                }

                X509Store store = new X509Store(StoreName.CertificateAuthority, StoreLocation.LocalMachine);
                X509Certificate2Collection collection = new X509Certificate2Collection();
                collection.Import(certificateName);
                for (int i = 0; i < collection.Count; i++)
                {
                    X509Certificate2 certificate = collection[i];
                    if (certificate.IssuerName.Name != certificate.SubjectName.Name)
                    {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(certificate);
                        store.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao instalar o certificado. " + ex.Message);
            }
        }

        private void InstallCertificateChain()
        {
            try
            {
                string httpUrl = "http://www.downloads.example:80/DMCFiles/certificados";
                this.Download(httpUrl, "Chains.xml");
                List<Chain> chains = OpenXml();

                // Entries not marked for download are skipped but still count toward chains.Count;
                // with four entries, finishing the third sets the bar to 3 of 4 and shows 75%.
                for (int i = 0; i < chains.Count; i++)
                {
                    if (chains[i].Download)
                    {
                        this.Download(httpUrl, chains[i].File);
                        // Download resets Maximum to 100 for its byte percentage, so after each
                        // download it is set back to the entry count before the count-based
                        // update.
                        this.pgbProgresso.Maximum = chains.Count;
                        this.UpdateProgress((i + 1), "Instalando cadeia de certificados V2", chains.Count);
                        this.InstallCertificateRoot(chains[i].File);
                        this.InstallCertificateIntermediate(chains[i].File);
                        // Runs only after both installs succeed; if either throws, the file stays
                        // on disk.
                        this.DeleteFiles(chains[i].File);
                    }
                }
                this.UpdateProgress(chains.Count, "Cadeia de certificados instalada com sucesso.", chains.Count);
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao instalar as cadeias V2. " + ex.Message);
            }
        }

        private List<Chain> OpenXml()
        {
            List<Chain> chains = new List<Chain>();

            try
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities that
                // the downloaded file refers to.
                doc.XmlResolver = null;
                doc.Load("Chains.xml");
                XmlNode rootNode = doc.DocumentElement;
                // Reads only direct children of the root element named Chain. Each needs name,
                // file and download attributes; if one is missing, the indexer returns null and
                // the Value access throws, which is rewrapped below.
                XmlNodeList chainNodes = rootNode.SelectNodes("Chain");

                foreach (XmlNode chainNode in chainNodes)
                {
                    Chain chain = new Chain();
                    chain.Name = chainNode.Attributes["name"].Value;
                    chain.File = chainNode.Attributes["file"].Value;
                    // The comparison is exact and case-sensitive, so only the text true enables an
                    // entry; True or 1 count as false.
                    chain.Download = chainNode.Attributes["download"].Value == "true";
                    chains.Add(chain);
                }

                // Runs only after every node has been parsed; a parse error leaves Chains.xml in
                // place.
                this.DeleteFiles("Chains.xml");
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao ler o arquivo xml. " + ex.Message);
            }

            return chains;
        }

        private void DeleteFiles(string name)
        {
            try
            {
                if (System.IO.File.Exists(name))
                {
                    System.IO.File.Delete(name);
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Erro ao apagar arquivos temporários. " + ex.Message);
            }
        }

        private void Download(string httpUrl, string fileName)
        {
            // Per-file progress is shown as a percentage, so the bar is rescaled to 0–100 here.
            this.pgbProgresso.Maximum = 100;
			HttpWebRequest webRequest; 
			HttpWebResponse webResponse = null;
			WebClient fileReader = new WebClient();
            try
            {
				// This first request serves only to read Content-Length; the data itself comes
				// from the separate WebClient request below.
				webRequest = (HttpWebRequest)WebRequest.Create(httpUrl + "/" + fileName); 
				webRequest.Proxy.Credentials = System.Net.CredentialCache.DefaultNetworkCredentials; 
				webResponse = (HttpWebResponse)webRequest.GetResponse(); 
				// ContentLength is -1 when the server sends no length; UpdateProgress then reports
				// 0%.
				Int64 totalBytes = webResponse.ContentLength;

                // Downloads the file. 
                strResponse = fileReader.OpenRead(httpUrl + "/" + fileName);
                // Creates a new file. 
                strLocal = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
                int bytesSize = 0;
                byte[] downBuffer = new byte[2048];

                // Reads from response and writes to the file until finished. 
                while ((bytesSize = strResponse.Read(downBuffer, 0, downBuffer.Length)) > 0)
                {
                    strLocal.Write(downBuffer, 0, bytesSize);
                    UpdateProgressCallback up = new UpdateProgressCallback(UpdateProgress);
                    // strLocal.Length is the running total of bytes written, for example 6144
                    // after three full 2048-byte chunks; Invoke runs the update synchronously on
                    // the form's thread.
                    this.Invoke(up, new object[] { strLocal.Length, totalBytes, fileName });
                }
            }
            catch (WebException ex)
            {
                // Network failures get an extra hint to check the internet connection; all other
                // failures are wrapped without it.
                throw new Exception("Erro ao baixar o arquivo " + fileName + ". " + ex.Message + ". Verifique a conexão com a internet.");
            }
            catch (Exception ex)
            { 
                throw new Exception("Erro ao baixar o arquivo " + fileName + ". " + ex.Message);
            }
            finally
            {
                // Closes all streams. 
                if (strResponse != null) strResponse.Close();
                if (strLocal != null) strLocal.Close();
                if (webResponse != null) webResponse.Close();
                fileReader.Dispose();
            }
        }

        private void UpdateProgress(Int64 BytesRead, Int64 TotalBytes, string fileName)
        {
            // Integer percent of bytes received: 3072 of 10240 bytes gives 307200 / 10240 = 30.
            PercentProgress = TotalBytes > 0 ? Convert.ToInt32((BytesRead * 100) / TotalBytes) : 0;
            pgbProgresso.Value = PercentProgress;
            lbProgress.Text = PercentProgress + "%";
            lblAcao.Text = "Baixando o arquivo " + fileName + "...";
            Application.DoEvents();
        }

        private void UpdateProgress(int current, string acao, int total)
        {
            // Percent of entries processed: current 3 of total 4 gives 300 / 4 = 75. The bar takes
            // current directly because its Maximum is the entry count.
            int Porcento = (current * 100) / total;
            this.lbProgress.Text = Porcento.ToString() + "%";
            this.lblAcao.Text = acao;
            this.pgbProgresso.Value = current;
            Application.DoEvents();
        }

    }
}
