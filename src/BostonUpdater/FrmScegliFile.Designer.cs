namespace BostonUpdater
{
    partial class FrmScegliFile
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
            this.ListaFiles = new System.Windows.Forms.ListBox();
            this.BtnOk = new System.Windows.Forms.Button();
            this.BtnAnnulla = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // ListaFiles
            // 
            this.ListaFiles.HorizontalScrollbar = true;
            this.ListaFiles.Location = new System.Drawing.Point(12, 12);
            this.ListaFiles.Name = "ListaFiles";
            this.ListaFiles.Size = new System.Drawing.Size(373, 147);
            this.ListaFiles.TabIndex = 0;
            // 
            // BtnOk
            // 
            this.BtnOk.Location = new System.Drawing.Point(229, 172);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(75, 23);
            this.BtnOk.TabIndex = 1;
            this.BtnOk.Text = "OK";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // BtnAnnulla
            // 
            this.BtnAnnulla.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnAnnulla.Location = new System.Drawing.Point(310, 172);
            this.BtnAnnulla.Name = "BtnAnnulla";
            this.BtnAnnulla.Size = new System.Drawing.Size(75, 23);
            this.BtnAnnulla.TabIndex = 2;
            this.BtnAnnulla.Text = "Cancel";
            this.BtnAnnulla.UseVisualStyleBackColor = true;
            // 
            // FrmScegliFile
            // 
            this.AcceptButton = this.BtnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.BtnAnnulla;
            this.ClientSize = new System.Drawing.Size(397, 207);
            this.Controls.Add(this.BtnAnnulla);
            this.Controls.Add(this.BtnOk);
            this.Controls.Add(this.ListaFiles);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmScegliFile";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Choose file to load";
            this.ResumeLayout(false);

        }

        #endregion

        internal System.Windows.Forms.ListBox ListaFiles;
        internal System.Windows.Forms.Button BtnOk;
        internal System.Windows.Forms.Button BtnAnnulla;
    }
}
