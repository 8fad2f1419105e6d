using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win.UltraWinGrid;

namespace WinJalridorLib {
    /// <summary>
    /// Shows the image of the active row's column in its real size, with scroll bars when it is
    /// larger than the screen allows.
    /// </summary>
    public class WinGridViewImage : Form {
        public WinGridViewImage(UltraGrid grid, int columnIndex) {
            UltraGridCell celula = grid.ActiveRow.Cells[columnIndex];
            object valor = celula.Value;
            Image imagem = valor as Image ?? Funcoes.ByteArrayToImage((byte[])valor);
            Panel painel = new Panel();
            painel.Dock = DockStyle.Fill;
            painel.AutoScroll = true;
            PictureBox picture = new PictureBox();
            picture.SizeMode = PictureBoxSizeMode.AutoSize;
            picture.Image = imagem;
            painel.Controls.Add(picture);
            this.Controls.Add(painel);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            this.ClientSize = new Size(System.Math.Min(imagem.Width, area.Width - 40), System.Math.Min(imagem.Height, area.Height - 40));
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.Text = celula.Column.Key;
        }
    }
}
