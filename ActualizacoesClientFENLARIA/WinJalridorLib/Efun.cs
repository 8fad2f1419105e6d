/*
 * Message dialogs and string encryption. Icone and IconeMessageBox turn the same type words into
 * icons for AlertB's hand-built form and for the standard MessageBox in MsgBox. EncryptData and
 * DecryptData share Cifra for the key. Each reads the other's format: Base64 of a 16-byte IV
 * followed by the cipher text.
 */
using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace WinJalridorLib {
    public static class Efun {
        private static Icon Icone(string tipo) {
            // ToLower makes the match case-insensitive, so "Error" and "ERROR" both give the error
            // icon. Any other word falls to Information, and a null tipo throws.
            switch (tipo.ToLower()) {
                case "error": return SystemIcons.Error;
                case "ask": return SystemIcons.Question;
                case "warning": return SystemIcons.Warning;
                default: return SystemIcons.Information;
            }
        }

        private static MessageBoxIcon IconeMessageBox(string tipo) {
            switch (tipo.ToLower()) {
                case "error": return MessageBoxIcon.Error;
                case "ask": return MessageBoxIcon.Question;
                case "warning": return MessageBoxIcon.Warning;
                default: return MessageBoxIcon.Information;
            }
        }

        /// <summary>
        /// A modal dialog with the message, the icon of tipo and one button for each caption that
        /// is not null. It returns the number, from 1, of the button pressed, or 0 when the
        /// dialog is closed without one.
        /// </summary>
        public static int AlertB(string mensagem, string titulo, string tipo, params string[] botoes) {
            // Only a button's Click sets this, so closing the form from its title bar returns 0.
            int resposta = 0;
            using (Form dialogo = new Form()) {
                dialogo.Text = titulo;
                dialogo.FormBorderStyle = FormBorderStyle.FixedDialog;
                dialogo.MinimizeBox = false;
                dialogo.MaximizeBox = false;
                dialogo.ShowInTaskbar = false;
                dialogo.StartPosition = FormStartPosition.CenterScreen;
                PictureBox icone = new PictureBox();
                icone.Image = Icone(tipo).ToBitmap();
                icone.SetBounds(12, 12, 32, 32);
                Label texto = new Label();
                texto.Text = mensagem;
                texto.MaximumSize = new Size(400, 0);
                texto.AutoSize = true;
                texto.Location = new Point(56, 12);
                dialogo.Controls.Add(icone);
                dialogo.Controls.Add(texto);
                // Buttons sit 24 pixels below the taller of the text and the 32-pixel icon. Text
                // 13 pixels high gives topo 32 + 24 = 56.
                int topo = Math.Max(texto.PreferredSize.Height, 32) + 24;
                int esquerda = 56;
                for (int i = 0; i < botoes.Length; i++) {
                    // A null caption is skipped but still uses up its number. AlertB(m, t, "ask",
                    // null, "Sim") shows one button, and it returns 2.
                    if (botoes[i] == null) continue;
                    // A copy made in each pass, so every Click delegate captures its own number.
                    // Capturing i, which the for loop shares across passes, would give
                    // botoes.Length to every button.
                    int numero = i + 1;
                    Button botao = new Button();
                    botao.Text = botoes[i];
                    botao.SetBounds(esquerda, topo, 90, 25);
                    botao.Click += delegate { resposta = numero; dialogo.Close(); };
                    dialogo.Controls.Add(botao);
                    // The first button actually shown becomes the Enter default.
                    if (dialogo.AcceptButton == null) dialogo.AcceptButton = botao;
                    esquerda += 96;
                }
                // Width is the larger of the buttons' right edge and the text plus 56 left and 12
                // right margin. With two buttons esquerda is 56 + 2 × 96 = 248. Height adds the
                // 25-pixel button and a 12-pixel margin.
                dialogo.ClientSize = new Size(Math.Max(esquerda, 68 + texto.PreferredSize.Width), topo + 37);
                dialogo.ShowDialog();
            }
            return resposta;
        }

        public static void MsgBox(string mensagem, string titulo, string tipo) {
            MessageBox.Show(mensagem, titulo, MessageBoxButtons.OK, IconeMessageBox(tipo));
        }

        // AES with a key taken from chave; the random IV goes before the cipher text, all in
        // Base64. An empty text stays empty.
        private static Aes Cifra(string chave) {
            Aes aes = Aes.Create();
            // SHA-256 always yields 32 bytes, so any chave length gives an AES-256 key. Aes.Create
            // also makes a random IV, so the same text encrypts differently each call.
            using (SHA256 sha = SHA256.Create()) aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(chave));
            return aes;
        }

        public static string EncryptData(string texto, string chave) {
            if (string.IsNullOrEmpty(texto)) return "";
            using (Aes aes = Cifra(chave))
            using (MemoryStream saida = new MemoryStream()) {
                // The IV is written first so it leads the output, where DecryptData looks for it.
                saida.Write(aes.IV, 0, aes.IV.Length);
                // Disposing the CryptoStream writes the final padded block, so ToArray must come
                // after this block. ToArray still works on the MemoryStream once it is closed.
                // Example: 5 UTF-8 bytes become 16 IV bytes plus one 16-byte block, 32 bytes in
                // all, which is 44 Base64 characters.
                using (CryptoStream cs = new CryptoStream(saida, aes.CreateEncryptor(), CryptoStreamMode.Write)) {
                    byte[] dados = Encoding.UTF8.GetBytes(texto);
                    cs.Write(dados, 0, dados.Length);
                }
                return Convert.ToBase64String(saida.ToArray());
            }
        }

        public static string DecryptData(string texto, string chave) {
            if (string.IsNullOrEmpty(texto)) return "";
            byte[] dados = Convert.FromBase64String(texto);
            using (Aes aes = Cifra(chave)) {
                // BlockSize is 128 bits, so the IV is the first 16 bytes of dados. Input shorter
                // than that fails at Array.Copy, and text that is not Base64 fails earlier, in
                // FromBase64String.
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(dados, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform t = aes.CreateDecryptor()) {
                    byte[] claro = t.TransformFinalBlock(dados, iv.Length, dados.Length - iv.Length);
                    return Encoding.UTF8.GetString(claro);
                }
            }
        }
    }
}
