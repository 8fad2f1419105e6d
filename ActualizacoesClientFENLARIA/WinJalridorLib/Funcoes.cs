using System.Drawing;
using System.IO;

namespace WinJalridorLib {
    public static class Funcoes {
        public static Image ByteArrayToImage(byte[] bytes) {
            // The stream stays open for as long as the image lives, as GDI+ needs.
            return Image.FromStream(new MemoryStream(bytes));
        }
    }
}
