namespace ActualizacoesClientFENLARIA
{
    partial class formConfigura
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblIPAddress = new System.Windows.Forms.Label();
            this.txtIPAddress = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.lblPortLocal = new System.Windows.Forms.Label();
            this.numPortLocal = new System.Windows.Forms.NumericUpDown();
            this.lblTimeout = new System.Windows.Forms.Label();
            this.numTimeout = new System.Windows.Forms.NumericUpDown();
            this.lblDominio = new System.Windows.Forms.Label();
            this.txtDominio = new System.Windows.Forms.TextBox();
            this.lblUtilizador = new System.Windows.Forms.Label();
            this.txtUtilizador = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.lblDominioShare = new System.Windows.Forms.Label();
            this.txtDominioShare = new System.Windows.Forms.TextBox();
            this.lblUtilizadorShare = new System.Windows.Forms.Label();
            this.txtUtilizadorShare = new System.Windows.Forms.TextBox();
            this.lblPasswordShare = new System.Windows.Forms.Label();
            this.txtPasswordShare = new System.Windows.Forms.TextBox();
            this.lblPathLog = new System.Windows.Forms.Label();
            this.txtPathLog = new System.Windows.Forms.TextBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cmbLanguage = new System.Windows.Forms.ComboBox();
            this.chkActivaLog = new System.Windows.Forms.CheckBox();
            this.butSuporte = new System.Windows.Forms.Button();
            this.butGravar = new System.Windows.Forms.Button();
            this.butCancelar = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblIPAddress
            // 
            this.lblIPAddress.AutoSize = true;
            this.lblIPAddress.Location = new System.Drawing.Point(12, 15);
            this.lblIPAddress.Name = "lblIPAddress";
            this.lblIPAddress.Text = "Servidor (endereço IP)";
            // 
            // txtIPAddress
            // 
            this.txtIPAddress.Location = new System.Drawing.Point(160, 12);
            this.txtIPAddress.Name = "txtIPAddress";
            this.txtIPAddress.Size = new System.Drawing.Size(180, 20);
            this.txtIPAddress.TabIndex = 0;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(12, 41);
            this.lblPort.Name = "lblPort";
            this.lblPort.Text = "Porta do servidor";
            // 
            // numPort
            // 
            this.numPort.Location = new System.Drawing.Point(160, 38);
            this.numPort.Name = "numPort";
            this.numPort.Size = new System.Drawing.Size(180, 20);
            this.numPort.TabIndex = 1;
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            // 
            // lblPortLocal
            // 
            this.lblPortLocal.AutoSize = true;
            this.lblPortLocal.Location = new System.Drawing.Point(12, 67);
            this.lblPortLocal.Name = "lblPortLocal";
            this.lblPortLocal.Text = "Porta local";
            // 
            // numPortLocal
            // 
            this.numPortLocal.Location = new System.Drawing.Point(160, 64);
            this.numPortLocal.Name = "numPortLocal";
            this.numPortLocal.Size = new System.Drawing.Size(180, 20);
            this.numPortLocal.TabIndex = 2;
            this.numPortLocal.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            // 
            // lblTimeout
            // 
            this.lblTimeout.AutoSize = true;
            this.lblTimeout.Location = new System.Drawing.Point(12, 93);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Text = "Timeout (segundos)";
            // 
            // numTimeout
            // 
            this.numTimeout.Location = new System.Drawing.Point(160, 90);
            this.numTimeout.Name = "numTimeout";
            this.numTimeout.Size = new System.Drawing.Size(180, 20);
            this.numTimeout.TabIndex = 3;
            this.numTimeout.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            // 
            // lblDominio
            // 
            this.lblDominio.AutoSize = true;
            this.lblDominio.Location = new System.Drawing.Point(12, 119);
            this.lblDominio.Name = "lblDominio";
            this.lblDominio.Text = "Domínio";
            // 
            // txtDominio
            // 
            this.txtDominio.Location = new System.Drawing.Point(160, 116);
            this.txtDominio.Name = "txtDominio";
            this.txtDominio.Size = new System.Drawing.Size(180, 20);
            this.txtDominio.TabIndex = 4;
            // 
            // lblUtilizador
            // 
            this.lblUtilizador.AutoSize = true;
            this.lblUtilizador.Location = new System.Drawing.Point(12, 145);
            this.lblUtilizador.Name = "lblUtilizador";
            this.lblUtilizador.Text = "Utilizador";
            // 
            // txtUtilizador
            // 
            this.txtUtilizador.Location = new System.Drawing.Point(160, 142);
            this.txtUtilizador.Name = "txtUtilizador";
            this.txtUtilizador.Size = new System.Drawing.Size(180, 20);
            this.txtUtilizador.TabIndex = 5;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 171);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(160, 168);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(180, 20);
            this.txtPassword.TabIndex = 6;
            this.txtPassword.PasswordChar = '*';
            // 
            // lblDominioShare
            // 
            this.lblDominioShare.AutoSize = true;
            this.lblDominioShare.Location = new System.Drawing.Point(12, 197);
            this.lblDominioShare.Name = "lblDominioShare";
            this.lblDominioShare.Text = "Domínio da partilha";
            // 
            // txtDominioShare
            // 
            this.txtDominioShare.Location = new System.Drawing.Point(160, 194);
            this.txtDominioShare.Name = "txtDominioShare";
            this.txtDominioShare.Size = new System.Drawing.Size(180, 20);
            this.txtDominioShare.TabIndex = 7;
            // 
            // lblUtilizadorShare
            // 
            this.lblUtilizadorShare.AutoSize = true;
            this.lblUtilizadorShare.Location = new System.Drawing.Point(12, 223);
            this.lblUtilizadorShare.Name = "lblUtilizadorShare";
            this.lblUtilizadorShare.Text = "Utilizador da partilha";
            // 
            // txtUtilizadorShare
            // 
            this.txtUtilizadorShare.Location = new System.Drawing.Point(160, 220);
            this.txtUtilizadorShare.Name = "txtUtilizadorShare";
            this.txtUtilizadorShare.Size = new System.Drawing.Size(180, 20);
            this.txtUtilizadorShare.TabIndex = 8;
            // 
            // lblPasswordShare
            // 
            this.lblPasswordShare.AutoSize = true;
            this.lblPasswordShare.Location = new System.Drawing.Point(12, 249);
            this.lblPasswordShare.Name = "lblPasswordShare";
            this.lblPasswordShare.Text = "Password da partilha";
            // 
            // txtPasswordShare
            // 
            this.txtPasswordShare.Location = new System.Drawing.Point(160, 246);
            this.txtPasswordShare.Name = "txtPasswordShare";
            this.txtPasswordShare.Size = new System.Drawing.Size(180, 20);
            this.txtPasswordShare.TabIndex = 9;
            this.txtPasswordShare.PasswordChar = '*';
            // 
            // lblPathLog
            // 
            this.lblPathLog.AutoSize = true;
            this.lblPathLog.Location = new System.Drawing.Point(12, 275);
            this.lblPathLog.Name = "lblPathLog";
            this.lblPathLog.Text = "Pasta do log";
            // 
            // txtPathLog
            // 
            this.txtPathLog.Location = new System.Drawing.Point(160, 272);
            this.txtPathLog.Name = "txtPathLog";
            this.txtPathLog.Size = new System.Drawing.Size(180, 20);
            this.txtPathLog.TabIndex = 10;
            // 
            // chkActivaLog
            // 
            this.chkActivaLog.AutoSize = true;
            this.chkActivaLog.Location = new System.Drawing.Point(160, 298);
            this.chkActivaLog.Name = "chkActivaLog";
            this.chkActivaLog.TabIndex = 11;
            this.chkActivaLog.Text = "Activar o log";
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(12, 327);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Text = "Língua";
            // 
            // cmbLanguage
            // 
            this.cmbLanguage.Location = new System.Drawing.Point(160, 324);
            this.cmbLanguage.Name = "cmbLanguage";
            this.cmbLanguage.Size = new System.Drawing.Size(180, 20);
            this.cmbLanguage.TabIndex = 12;
            this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            // 
            // butSuporte
            // 
            this.butSuporte.Location = new System.Drawing.Point(12, 358);
            this.butSuporte.Name = "butSuporte";
            this.butSuporte.Size = new System.Drawing.Size(150, 25);
            this.butSuporte.TabIndex = 13;
            this.butSuporte.Text = "Lista de &instalações";
            this.butSuporte.Click += new System.EventHandler(this.butSuporte_Click);
            // 
            // butGravar
            // 
            this.butGravar.Location = new System.Drawing.Point(176, 358);
            this.butGravar.Name = "butGravar";
            this.butGravar.Size = new System.Drawing.Size(78, 25);
            this.butGravar.TabIndex = 14;
            this.butGravar.Text = "&Gravar";
            this.butGravar.Click += new System.EventHandler(this.butGravar_Click);
            // 
            // butCancelar
            // 
            this.butCancelar.Location = new System.Drawing.Point(262, 358);
            this.butCancelar.Name = "butCancelar";
            this.butCancelar.Size = new System.Drawing.Size(78, 25);
            this.butCancelar.TabIndex = 15;
            this.butCancelar.Text = "&Cancelar";
            this.butCancelar.Click += new System.EventHandler(this.butCancelar_Click);
            // 
            // formConfigura
            // 
            this.AcceptButton = this.butGravar;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.butCancelar;
            this.ClientSize = new System.Drawing.Size(352, 395);
            this.Controls.Add(this.lblIPAddress);
            this.Controls.Add(this.txtIPAddress);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.numPort);
            this.Controls.Add(this.lblPortLocal);
            this.Controls.Add(this.numPortLocal);
            this.Controls.Add(this.lblTimeout);
            this.Controls.Add(this.numTimeout);
            this.Controls.Add(this.lblDominio);
            this.Controls.Add(this.txtDominio);
            this.Controls.Add(this.lblUtilizador);
            this.Controls.Add(this.txtUtilizador);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblDominioShare);
            this.Controls.Add(this.txtDominioShare);
            this.Controls.Add(this.lblUtilizadorShare);
            this.Controls.Add(this.txtUtilizadorShare);
            this.Controls.Add(this.lblPasswordShare);
            this.Controls.Add(this.txtPasswordShare);
            this.Controls.Add(this.lblPathLog);
            this.Controls.Add(this.txtPathLog);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.cmbLanguage);
            this.Controls.Add(this.chkActivaLog);
            this.Controls.Add(this.butSuporte);
            this.Controls.Add(this.butGravar);
            this.Controls.Add(this.butCancelar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formConfigura";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Configurações";
            this.Load += new System.EventHandler(this.formConfigura_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        protected System.Windows.Forms.Label lblIPAddress;
        protected System.Windows.Forms.TextBox txtIPAddress;
        protected System.Windows.Forms.Label lblPort;
        protected System.Windows.Forms.NumericUpDown numPort;
        protected System.Windows.Forms.Label lblPortLocal;
        protected System.Windows.Forms.NumericUpDown numPortLocal;
        protected System.Windows.Forms.Label lblTimeout;
        protected System.Windows.Forms.NumericUpDown numTimeout;
        protected System.Windows.Forms.Label lblDominio;
        protected System.Windows.Forms.TextBox txtDominio;
        protected System.Windows.Forms.Label lblUtilizador;
        protected System.Windows.Forms.TextBox txtUtilizador;
        protected System.Windows.Forms.Label lblPassword;
        protected System.Windows.Forms.TextBox txtPassword;
        protected System.Windows.Forms.Label lblDominioShare;
        protected System.Windows.Forms.TextBox txtDominioShare;
        protected System.Windows.Forms.Label lblUtilizadorShare;
        protected System.Windows.Forms.TextBox txtUtilizadorShare;
        protected System.Windows.Forms.Label lblPasswordShare;
        protected System.Windows.Forms.TextBox txtPasswordShare;
        protected System.Windows.Forms.Label lblPathLog;
        protected System.Windows.Forms.TextBox txtPathLog;
        protected System.Windows.Forms.Label lblLanguage;
        protected System.Windows.Forms.ComboBox cmbLanguage;
        protected System.Windows.Forms.CheckBox chkActivaLog;
        protected System.Windows.Forms.Button butSuporte;
        protected System.Windows.Forms.Button butGravar;
        protected System.Windows.Forms.Button butCancelar;
    }
}
