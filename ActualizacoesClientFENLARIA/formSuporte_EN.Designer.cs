namespace ActualizacoesClientFENLARIA
{
    partial class formSuporte_EN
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(formSuporte_EN));
            this.butCancelar = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.butEliminaractualizacoes = new System.Windows.Forms.Button();
            this.butRefreshVersaoInstalada = new System.Windows.Forms.Button();
            this.butEliminarSuporte = new System.Windows.Forms.Button();
            this.gridActualizacoes = new WinJalridorLib.WinGrid();
            this.gridSuporte = new WinJalridorLib.WinGrid();
            this.SuspendLayout();
            // 
            // butCancelar
            // 
            this.butCancelar.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.butCancelar.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butCancelar.Image = ((System.Drawing.Image)(resources.GetObject("butCancelar.Image")));
            this.butCancelar.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butCancelar.Location = new System.Drawing.Point(206, 335);
            this.butCancelar.Name = "butCancelar";
            this.butCancelar.Size = new System.Drawing.Size(189, 23);
            this.butCancelar.TabIndex = 19;
            this.butCancelar.Text = "&Close";
            this.butCancelar.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butCancelar.UseVisualStyleBackColor = true;
            this.butCancelar.Click += new System.EventHandler(this.butCancelar_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(5, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(102, 13);
            this.label1.TabIndex = 20;
            this.label1.Text = "Support Installations";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(203, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(129, 13);
            this.label2.TabIndex = 21;
            this.label2.Text = "Update Client Installations";
            // 
            // butEliminaractualizacoes
            // 
            this.butEliminaractualizacoes.BackColor = System.Drawing.SystemColors.Control;
            this.butEliminaractualizacoes.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butEliminaractualizacoes.Image = ((System.Drawing.Image)(resources.GetObject("butEliminaractualizacoes.Image")));
            this.butEliminaractualizacoes.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butEliminaractualizacoes.Location = new System.Drawing.Point(206, 306);
            this.butEliminaractualizacoes.Name = "butEliminaractualizacoes";
            this.butEliminaractualizacoes.Size = new System.Drawing.Size(189, 23);
            this.butEliminaractualizacoes.TabIndex = 23;
            this.butEliminaractualizacoes.Text = "Delete selected record";
            this.butEliminaractualizacoes.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butEliminaractualizacoes.UseVisualStyleBackColor = false;
            this.butEliminaractualizacoes.Click += new System.EventHandler(this.butEliminaractualizacoes_Click);
            // 
            // butRefreshVersaoInstalada
            // 
            this.butRefreshVersaoInstalada.BackColor = System.Drawing.SystemColors.Control;
            this.butRefreshVersaoInstalada.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butRefreshVersaoInstalada.Image = ((System.Drawing.Image)(resources.GetObject("butRefreshVersaoInstalada.Image")));
            this.butRefreshVersaoInstalada.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butRefreshVersaoInstalada.Location = new System.Drawing.Point(8, 336);
            this.butRefreshVersaoInstalada.Name = "butRefreshVersaoInstalada";
            this.butRefreshVersaoInstalada.Size = new System.Drawing.Size(189, 22);
            this.butRefreshVersaoInstalada.TabIndex = 22;
            this.butRefreshVersaoInstalada.Text = "Refresh List";
            this.butRefreshVersaoInstalada.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butRefreshVersaoInstalada.UseVisualStyleBackColor = false;
            this.butRefreshVersaoInstalada.Click += new System.EventHandler(this.butRefreshVersaoInstalada_Click);
            // 
            // butEliminarSuporte
            // 
            this.butEliminarSuporte.BackColor = System.Drawing.SystemColors.Control;
            this.butEliminarSuporte.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.butEliminarSuporte.Image = ((System.Drawing.Image)(resources.GetObject("butEliminarSuporte.Image")));
            this.butEliminarSuporte.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.butEliminarSuporte.Location = new System.Drawing.Point(8, 306);
            this.butEliminarSuporte.Name = "butEliminarSuporte";
            this.butEliminarSuporte.Size = new System.Drawing.Size(189, 23);
            this.butEliminarSuporte.TabIndex = 24;
            this.butEliminarSuporte.Text = "Delete selected record";
            this.butEliminarSuporte.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.butEliminarSuporte.UseVisualStyleBackColor = false;
            this.butEliminarSuporte.Click += new System.EventHandler(this.button1_Click);
            // 
            // gridActualizacoes
            // 
            this.gridActualizacoes.BarraProgresso = null;
            this.gridActualizacoes.ConnectionString = "";
            this.gridActualizacoes.ImagensNoTamanhoMinimo = true;
            this.gridActualizacoes.Location = new System.Drawing.Point(206, 26);
            this.gridActualizacoes.MostraMenuContextoImage = true;
            this.gridActualizacoes.MultiSelect = false;
            this.gridActualizacoes.Name = "gridActualizacoes";
            this.gridActualizacoes.Size = new System.Drawing.Size(189, 274);
            this.gridActualizacoes.SQLGroupBy = "";
            this.gridActualizacoes.SQLOrderBy = "";
            this.gridActualizacoes.TabelaNumRegisto = null;
            this.gridActualizacoes.TabIndex = 1;
            this.gridActualizacoes.TipoSQL = "SQL";
            // 
            // gridSuporte
            // 
            this.gridSuporte.BarraProgresso = null;
            this.gridSuporte.ConnectionString = "";
            this.gridSuporte.ImagensNoTamanhoMinimo = true;
            this.gridSuporte.Location = new System.Drawing.Point(8, 26);
            this.gridSuporte.MostraMenuContextoImage = true;
            this.gridSuporte.MultiSelect = false;
            this.gridSuporte.Name = "gridSuporte";
            this.gridSuporte.Size = new System.Drawing.Size(189, 274);
            this.gridSuporte.SQLGroupBy = "";
            this.gridSuporte.SQLOrderBy = "";
            this.gridSuporte.TabelaNumRegisto = null;
            this.gridSuporte.TabIndex = 0;
            this.gridSuporte.TipoSQL = "SQL";
            // 
            // formSuporte_EN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(403, 365);
            this.ControlBox = false;
            this.Controls.Add(this.butEliminarSuporte);
            this.Controls.Add(this.butEliminaractualizacoes);
            this.Controls.Add(this.butRefreshVersaoInstalada);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.butCancelar);
            this.Controls.Add(this.gridActualizacoes);
            this.Controls.Add(this.gridSuporte);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "formSuporte_EN";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Support and Client Installations record";
            this.Load += new System.EventHandler(this.formSuporte_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private WinJalridorLib.WinGrid gridSuporte;
        private WinJalridorLib.WinGrid gridActualizacoes;
        private System.Windows.Forms.Button butCancelar;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button butEliminaractualizacoes;
        private System.Windows.Forms.Button butRefreshVersaoInstalada;
        private System.Windows.Forms.Button butEliminarSuporte;
    }
}
