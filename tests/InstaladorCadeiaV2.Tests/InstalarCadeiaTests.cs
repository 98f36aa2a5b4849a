/*
 * Each test runs the installer window end to end: it points the default web proxy at a local port,
 * usually one where a small HTTP server serves a certificate folder, shows the form on its own STA
 * thread and clicks the install button. A timer records and closes every message box. The test
 * then checks what the window shows and which LocalMachine stores hold the two test certificates.
 * The constructor and Dispose remove both certificates from Root and CertificateAuthority, so each
 * test starts and ends without them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace InstaladorCadeiaV2.Tests
{
    public class InstalarCadeiaTests : IDisposable
    {
        /// <summary>
        /// Folder beside the test binaries that the success test serves as it is; it also supplies
        /// the two certificates the assertions look up.
        /// </summary>
        private static readonly string Dados = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certificados");
        private readonly X509Certificate2 raiz = new X509Certificate2(Path.Combine(Dados, "Raiz.cer"));
        private readonly X509Certificate2 intermediaria = new X509Certificate2(Path.Combine(Dados, "Intermediaria.cer"));

        /// <summary>
        /// Filled on the window's thread and read only after that thread has been joined.
        /// </summary>
        private class Resultado
        {
            public List<string> Legendas = new List<string>();
            public bool PainelVisivel, BotaoHabilitado, FechouPeloBotao;
            public string Acao, Progresso, Botao;
        }

        public InstalarCadeiaTests()
        {
            RemoverCertificados();
        }

        public void Dispose()
        {
            RemoverCertificados();
        }

        [Fact]
        public void InstalarPoeRaizEmRootIntermediariaEmCaEFechar()
        {
            Resultado r = Servir(Dados);

            // Exactly one message box, captioned "Sucesso", must have appeared during the click.
            Assert.Equal(new[] { "Sucesso" }, r.Legendas);
            Assert.Equal("Fechar", r.Botao);
            Assert.True(r.BotaoHabilitado);
            Assert.True(Contem(StoreName.Root, raiz));
            Assert.False(Contem(StoreName.CertificateAuthority, raiz));
            Assert.True(Contem(StoreName.CertificateAuthority, intermediaria));
            Assert.False(Contem(StoreName.Root, intermediaria));
            Assert.True(r.FechouPeloBotao);
        }

        [Fact]
        public void FalhaMostraErroERestauraAJanela()
        {
            // nothing listens on the proxy's port
            AssertErro(Clicar(PortaLivre()));

            // Random temporary folder for the malformed inputs, deleted with its contents in the
            // finally block.
            string pasta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(pasta);
            try
            {
                // Chains.xml is not well-formed
                File.WriteAllText(Path.Combine(pasta, "Chains.xml"), "<Chains><Chain name=\"a\"");
                AssertErro(Servir(pasta));

                // a listed file is not a certificate
                File.WriteAllText(Path.Combine(pasta, "Chains.xml"),
                    "<Chains><Chain name=\"a\" file=\"texto.cer\" download=\"true\"/></Chains>");
                File.WriteAllText(Path.Combine(pasta, "texto.cer"), "isto nao e um certificado");
                AssertErro(Servir(pasta));
            }
            finally { Directory.Delete(pasta, true); }
        }

        /// <summary>
        /// After a failure, the window must look as it did before the click: panel hidden, initial
        /// texts, "&amp;Instalar" enabled, and neither certificate installed.
        /// </summary>
        private void AssertErro(Resultado r)
        {
            Assert.Equal(new[] { "Erro" }, r.Legendas);
            Assert.False(r.PainelVisivel);
            Assert.Equal("Conectando com o servidor...", r.Acao);
            Assert.Equal("0%", r.Progresso);
            Assert.Equal("&Instalar", r.Botao);
            Assert.True(r.BotaoHabilitado);
            Assert.False(Contem(StoreName.Root, raiz) || Contem(StoreName.CertificateAuthority, intermediaria));
        }

        private static Resultado Servir(string pasta)
        {
            // Stop runs in the finally block, so the listener is closed even when Clicar throws.
            int porta = PortaLivre();
            var servidor = new ServidorDownloads.ServidorDownloads(pasta, porta);
            servidor.Start();
            try { return Clicar(porta); }
            finally { servidor.Stop(); }
        }

        // Runs the window, clicks "Instalar" while a timer closes the message box, and clicks again after "Sucesso".
        private static Resultado Clicar(int portaProxy)
        {
            WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", portaProxy);
            var r = new Resultado();
            var thread = new Thread(() =>
            {
                var form = new frmInstalarCadeia();
                var botao = (Button)form.Controls.Find("btnInstalar", true)[0];
                // This WinForms timer ticks on the window's thread. The modal message box keeps
                // pumping messages, so ticks still arrive while PerformClick is blocked inside it,
                // and closing the box lets the click return.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                bool fechou = false;
                form.FormClosed += (s, e) => fechou = true;
                timer.Tick += (s, e) =>
                {
                    // Copied with ToList because closing a form changes Application.OpenForms
                    // during the loop.
                    foreach (Form aberto in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (aberto != form) { r.Legendas.Add(aberto.Text); aberto.Close(); }
                    }
                };
                form.Shown += (s, e) =>
                {
                    timer.Start();
                    // Queued so the click runs after the Shown handler returns and the message
                    // loop is running.
                    form.BeginInvoke((MethodInvoker)delegate
                    {
                        botao.PerformClick();
                        // Stopped once the click has returned, so any box opened later, such as
                        // one from the second click, would stay open until the two-minute join
                        // expires.
                        timer.Stop();
                        r.PainelVisivel = form.Controls.Find("pnlStatus", true)[0].Visible;
                        r.Acao = form.Controls.Find("lblAcao", true)[0].Text;
                        r.Progresso = form.Controls.Find("lbProgress", true)[0].Text;
                        r.Botao = botao.Text;
                        r.BotaoHabilitado = botao.Enabled;
                        // The second click happens only on success. The FormClosed flag then shows
                        // whether that click closed the window. Otherwise the form is closed here
                        // so that Application.Run returns.
                        if (r.Botao == "Fechar") botao.PerformClick();
                        r.FechouPeloBotao = fechou;
                        if (!fechou) form.Close();
                    });
                };
                Application.Run(form);
            });
            // WinForms forms and message boxes need a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // A window that never finishes, for example one left behind an unclosed dialog, fails
            // here instead of hanging the run.
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)), "a janela não terminou");
            return r;
        }

        private static int PortaLivre()
        {
            // Port 0 lets the system pick an unused port. Stopping frees it for the caller, though
            // another process could take it in between.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return porta;
        }

        private static bool Contem(StoreName nome, X509Certificate2 certificado)
        {
            var store = new X509Store(nome, StoreLocation.LocalMachine);
            store.Open(OpenFlags.ReadOnly);
            // validOnly is false, so a certificate counts as present even if it does not chain to
            // a trusted root.
            try { return store.Certificates.Find(X509FindType.FindByThumbprint, certificado.Thumbprint, false).Count > 0; }
            finally { store.Close(); }
        }

        private void RemoverCertificados()
        {
            foreach (StoreName nome in new[] { StoreName.Root, StoreName.CertificateAuthority })
            {
                var store = new X509Store(nome, StoreLocation.LocalMachine);
                // Writing to LocalMachine stores needs administrator rights, so the tests fail at
                // setup without them.
                store.Open(OpenFlags.ReadWrite);
                store.Remove(raiz);
                store.Remove(intermediaria);
                store.Close();
            }
        }
    }
}
