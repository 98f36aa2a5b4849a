namespace InstaladorCadeiaV2
{
    partial class frmInstalarCadeia
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnInstalar = new System.Windows.Forms.Button();
            this.pgbProgresso = new System.Windows.Forms.ProgressBar();
            this.pnlPrincipal = new System.Windows.Forms.Panel();
            this.lbProgress = new System.Windows.Forms.Label();
            this.lblAcao = new System.Windows.Forms.Label();
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.pnlPrincipal.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnInstalar
            // 
            this.btnInstalar.Location = new System.Drawing.Point(127, 19);
            this.btnInstalar.Name = "btnInstalar";
            this.btnInstalar.Size = new System.Drawing.Size(141, 31);
            this.btnInstalar.TabIndex = 0;
            this.btnInstalar.Text = "&Instalar";
            this.btnInstalar.UseVisualStyleBackColor = true;
            this.btnInstalar.Click += new System.EventHandler(this.btnInstalar_Click);
            // 
            // pgbProgresso
            // 
            this.pgbProgresso.Location = new System.Drawing.Point(3, 26);
            this.pgbProgresso.Name = "pgbProgresso";
            this.pgbProgresso.Size = new System.Drawing.Size(325, 23);
            this.pgbProgresso.TabIndex = 1;
            // 
            // pnlPrincipal
            // 
            this.pnlPrincipal.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlPrincipal.Controls.Add(this.pnlStatus);
            this.pnlPrincipal.Controls.Add(this.btnInstalar);
            this.pnlPrincipal.Location = new System.Drawing.Point(12, 23);
            this.pnlPrincipal.Name = "pnlPrincipal";
            this.pnlPrincipal.Size = new System.Drawing.Size(387, 127);
            this.pnlPrincipal.TabIndex = 3;
            // 
            // lbProgress
            // 
            this.lbProgress.AutoSize = true;
            this.lbProgress.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lbProgress.Location = new System.Drawing.Point(334, 36);
            this.lbProgress.Name = "lbProgress";
            this.lbProgress.Size = new System.Drawing.Size(21, 13);
            this.lbProgress.TabIndex = 18;
            this.lbProgress.Text = "0%";
            // 
            // lblAcao
            // 
            this.lblAcao.AutoSize = true;
            this.lblAcao.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.lblAcao.Location = new System.Drawing.Point(3, 7);
            this.lblAcao.Name = "lblAcao";
            this.lblAcao.Size = new System.Drawing.Size(146, 13);
            this.lblAcao.TabIndex = 2;
            this.lblAcao.Text = "Conectando com o servidor...";
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.lblAcao);
            this.pnlStatus.Controls.Add(this.lbProgress);
            this.pnlStatus.Controls.Add(this.pgbProgresso);
            this.pnlStatus.Location = new System.Drawing.Point(5, 66);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(369, 56);
            this.pnlStatus.TabIndex = 19;
            this.pnlStatus.Visible = false;
            // 
            // frmInstalarCadeia
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(410, 159);
            this.Controls.Add(this.pnlPrincipal);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmInstalarCadeia";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Instalação da Cadeia V2";
            this.pnlPrincipal.ResumeLayout(false);
            this.pnlStatus.ResumeLayout(false);
            this.pnlStatus.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnInstalar;
        private System.Windows.Forms.ProgressBar pgbProgresso;
        private System.Windows.Forms.Panel pnlPrincipal;
        private System.Windows.Forms.Label lblAcao;
        private System.Windows.Forms.Label lbProgress;
        private System.Windows.Forms.Panel pnlStatus;
    }
}
