using QRCoder;
using UnityEngine;

namespace CalriNia.ARES.QRCodeCreation
{
    /// <summary>
    /// Encodes a text as a QR code texture: one pixel per module, dark modules in the foreground
    /// colour, the rest (quiet zone included) in the background colour.
    /// </summary>
    public static class QrGenerator
    {
        public static Texture2D EncodeString(string text, Color foregroundColor, Color backgroundColor)
        {
            using var generator = new QRCodeGenerator();
            using QRCodeData data = generator.CreateQrCode(text ?? string.Empty, QRCodeGenerator.ECCLevel.Q);

            int size = data.ModuleMatrix.Count;
            var texture = new Texture2D(size, size);
            for (int row = 0; row < size; row++)
            {
                for (int column = 0; column < size; column++)
                {
                    bool isDark = data.ModuleMatrix[row][column];
                    // Texture rows count from the bottom, QR rows from the top.
                    texture.SetPixel(column, size - 1 - row, isDark ? foregroundColor : backgroundColor);
                }
            }

            texture.Apply();
            return texture;
        }
    }
}
