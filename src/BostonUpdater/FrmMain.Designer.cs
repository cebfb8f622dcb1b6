namespace BostonUpdater
{
    partial class FrmMain
    {
        /// <summary>
        /// Variabile di progettazione necessaria.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Pulire le risorse in uso.
        /// </summary>
        /// <param name="disposing">ha valore true se le risorse gestite devono essere eliminate, false in caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Codice generato da Progettazione Windows Form

        /// <summary>
        /// Metodo necessario per il supporto della finestra di progettazione. Non modificare 
        /// il contenuto del metodo con l'editor di codice.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrmMain));
            this.LblNomeFile = new System.Windows.Forms.Label();
            this.BtnStartUpdate = new System.Windows.Forms.Button();
            this.BtnLoadFile = new System.Windows.Forms.Button();
            this.BarraStato = new System.Windows.Forms.StatusStrip();
            this.StatoLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.StatoProgresso = new System.Windows.Forms.ToolStripProgressBar();
            this.Worker = new System.ComponentModel.BackgroundWorker();
            this.ComPort = new System.IO.Ports.SerialPort(this.components);
            this.ApriFile = new System.Windows.Forms.OpenFileDialog();
            this.LblInfo = new System.Windows.Forms.Label();
            this.TxtMatricola = new System.Windows.Forms.TextBox();
            this.BtnMatricola = new System.Windows.Forms.Button();
            this.TxtModello = new System.Windows.Forms.TextBox();
            this.BarraStato.SuspendLayout();
            this.SuspendLayout();
            // 
            // LblNomeFile
            // 
            this.LblNomeFile.AutoEllipsis = true;
            this.LblNomeFile.BackColor = System.Drawing.Color.LightSkyBlue;
            this.LblNomeFile.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LblNomeFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LblNomeFile.Location = new System.Drawing.Point(12, 172);
            this.LblNomeFile.Name = "LblNomeFile";
            this.LblNomeFile.Size = new System.Drawing.Size(292, 23);
            this.LblNomeFile.TabIndex = 10;
            this.LblNomeFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.LblNomeFile.Visible = false;
            // 
            // BtnStartUpdate
            // 
            this.BtnStartUpdate.Location = new System.Drawing.Point(310, 201);
            this.BtnStartUpdate.Name = "BtnStartUpdate";
            this.BtnStartUpdate.Size = new System.Drawing.Size(75, 23);
            this.BtnStartUpdate.TabIndex = 8;
            this.BtnStartUpdate.Text = "Start update";
            this.BtnStartUpdate.UseVisualStyleBackColor = true;
            this.BtnStartUpdate.Click += new System.EventHandler(this.BtnStartUpdate_Click);
            // 
            // BtnLoadFile
            // 
            this.BtnLoadFile.Location = new System.Drawing.Point(310, 172);
            this.BtnLoadFile.Name = "BtnLoadFile";
            this.BtnLoadFile.Size = new System.Drawing.Size(75, 23);
            this.BtnLoadFile.TabIndex = 7;
            this.BtnLoadFile.Text = "Load file";
            this.BtnLoadFile.UseVisualStyleBackColor = true;
            this.BtnLoadFile.Visible = false;
            this.BtnLoadFile.Click += new System.EventHandler(this.BtnLoadFile_Click);
            // 
            // BarraStato
            // 
            this.BarraStato.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.StatoLabel,
            this.StatoProgresso});
            this.BarraStato.Location = new System.Drawing.Point(0, 227);
            this.BarraStato.Name = "BarraStato";
            this.BarraStato.Size = new System.Drawing.Size(397, 22);
            this.BarraStato.SizingGrip = false;
            this.BarraStato.TabIndex = 12;
            this.BarraStato.Text = "StatusStrip1";
            // 
            // StatoLabel
            // 
            this.StatoLabel.AutoSize = false;
            this.StatoLabel.Name = "StatoLabel";
            this.StatoLabel.Size = new System.Drawing.Size(120, 17);
            this.StatoLabel.Text = "Ready";
            this.StatoLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // StatoProgresso
            // 
            this.StatoProgresso.Name = "StatoProgresso";
            this.StatoProgresso.Size = new System.Drawing.Size(200, 16);
            this.StatoProgresso.Visible = false;
            // 
            // Worker
            // 
            this.Worker.WorkerReportsProgress = true;
            this.Worker.WorkerSupportsCancellation = true;
            this.Worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.Worker_DoWork);
            this.Worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.Worker_RunWorkerCompleted);
            this.Worker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.Worker_ProgressChanged);
            // 
            // ComPort
            // 
            this.ComPort.BaudRate = 38400;
            this.ComPort.ReadTimeout = 500;
            // 
            // ApriFile
            // 
            this.ApriFile.DefaultExt = "hex";
            this.ApriFile.Filter = "Hex files|*.hex";
            this.ApriFile.Title = "Choose file to load";
            // 
            // LblInfo
            // 
            this.LblInfo.BackColor = System.Drawing.Color.Gainsboro;
            this.LblInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.LblInfo.Location = new System.Drawing.Point(12, 9);
            this.LblInfo.Name = "LblInfo";
            this.LblInfo.Size = new System.Drawing.Size(373, 160);
            this.LblInfo.TabIndex = 13;
            this.LblInfo.Text = resources.GetString("LblInfo.Text");
            this.LblInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TxtMatricola
            // 
            this.TxtMatricola.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtMatricola.Location = new System.Drawing.Point(12, 201);
            this.TxtMatricola.MaxLength = 9;
            this.TxtMatricola.Name = "TxtMatricola";
            this.TxtMatricola.Size = new System.Drawing.Size(83, 22);
            this.TxtMatricola.TabIndex = 14;
            this.TxtMatricola.Visible = false;
            // 
            // BtnMatricola
            // 
            this.BtnMatricola.Location = new System.Drawing.Point(229, 200);
            this.BtnMatricola.Name = "BtnMatricola";
            this.BtnMatricola.Size = new System.Drawing.Size(75, 23);
            this.BtnMatricola.TabIndex = 15;
            this.BtnMatricola.Text = "Set serial";
            this.BtnMatricola.UseVisualStyleBackColor = true;
            this.BtnMatricola.Visible = false;
            this.BtnMatricola.Click += new System.EventHandler(this.BtnMatricola_Click);
            // 
            // TxtModello
            // 
            this.TxtModello.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtModello.Location = new System.Drawing.Point(101, 201);
            this.TxtModello.MaxLength = 15;
            this.TxtModello.Name = "TxtModello";
            this.TxtModello.Size = new System.Drawing.Size(109, 22);
            this.TxtModello.TabIndex = 16;
            this.TxtModello.Visible = false;
            // 
            // FrmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(397, 249);
            this.Controls.Add(this.TxtModello);
            this.Controls.Add(this.BtnMatricola);
            this.Controls.Add(this.TxtMatricola);
            this.Controls.Add(this.LblInfo);
            this.Controls.Add(this.BarraStato);
            this.Controls.Add(this.LblNomeFile);
            this.Controls.Add(this.BtnStartUpdate);
            this.Controls.Add(this.BtnLoadFile);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmMain";
            this.Text = "Boston Updater";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.BarraStato.ResumeLayout(false);
            this.BarraStato.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        internal System.Windows.Forms.Label LblNomeFile;
        internal System.Windows.Forms.Button BtnStartUpdate;
        internal System.Windows.Forms.Button BtnLoadFile;
        internal System.Windows.Forms.StatusStrip BarraStato;
        internal System.Windows.Forms.ToolStripStatusLabel StatoLabel;
        internal System.Windows.Forms.ToolStripProgressBar StatoProgresso;
        internal System.ComponentModel.BackgroundWorker Worker;
        internal System.IO.Ports.SerialPort ComPort;
        internal System.Windows.Forms.OpenFileDialog ApriFile;
        private System.Windows.Forms.Label LblInfo;
        private System.Windows.Forms.TextBox TxtMatricola;
        internal System.Windows.Forms.Button BtnMatricola;
        private System.Windows.Forms.TextBox TxtModello;
    }
}
