/*
 * Reads an account picture and returns it as a frozen WPF bitmap. GetImage448 searches the file
 * for the ASCII marker "JFIF" and backs up to the start of the embedded JPEG. It copies from there
 * into memory and decodes the bytes with GetBitmapImage. If the marker is missing, it falls back
 * to the shared user.png under the common application data folder.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace OfficeToolPlus.Modules.Homepage.Converter
{
    public class AccountPicConverter
    {
        public static BitmapImage GetImage448(String filePath)
        {
            // The stream is opened here and closed by hand on both return paths; an exception
            // before either Close leaves it open until finalisation.
            var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            long nPosition = Seek(fs, "JFIF", 100);

            if (nPosition < 0)
            {
                fs.Close();
                fs.Dispose();

                return new BitmapImage(new Uri(new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)).FullName + @"\Microsoft\User Account Pictures\user.png"));
            }

            // The buffer is sized to the whole file, but the read starts part-way in, so the bytes
            // past the end of the file stay zero.
            byte[] imageBytes = new byte[Convert.ToInt32(fs.Length)];

            // In the JFIF layout, the 2-byte start-of-image marker, the 2-byte APP0 marker and the
            // 2-byte segment length come before "JFIF", so stepping back 6 lands on the JPEG's
            // first byte.
            fs.Seek(nPosition - 6, SeekOrigin.Begin);
            fs.Read(imageBytes, 0, imageBytes.Length);

            fs.Close();
            fs.Dispose();

            return GetBitmapImage(imageBytes);
        }

        private static BitmapImage GetBitmapImage(byte[] imageBytes)
        {
            var bImg = new BitmapImage();

            // With CacheOption OnLoad, EndInit decodes the whole stream at once, so the
            // MemoryStream can be disposed on leaving the using block; Freeze then lets other
            // threads use the image.
            using (var ms = new MemoryStream(imageBytes))
            {
                bImg.BeginInit();
                bImg.StreamSource = ms;
                bImg.CacheOption = BitmapCacheOption.OnLoad;
                bImg.EndInit();
                bImg.Freeze();
            }

            return bImg;
        }

        /// <summary>
        /// Reads byte by byte from the current position and compares each byte, cast to a char,
        /// with the pattern. On a full match it returns the offset of the first pattern byte and
        /// leaves the stream there. If there is no match, it restores the original position and
        /// returns -1.
        /// </summary>
        private static long Seek(FileStream fs, string searchString, int startIndex)
        {
            char[] pattern = searchString.ToCharArray();
            long position = -1;
            long matchCount = 0;
            long firstPosition = startIndex;

            long oldPos = fs.Position;

            int result;
            while ((result = fs.ReadByte()) != -1)
            {
                if ((char)result == pattern[matchCount])
                {
                    if (firstPosition == -1 && matchCount > 0 && (char)result == pattern[0])
                    {
                        firstPosition = fs.Position;
                    }

                    if (matchCount + 1 == pattern.Length)
                    {
                        position = fs.Position - pattern.Length;
                        fs.Position = position;
                        break;
                    }
                    else
                    {
                        matchCount += 1;
                    }
                }
                else
                {
                    // After a mismatch, if a restart point has been recorded, the stream rewinds
                    // to just past it and matching resumes at the second pattern character.
                    if (firstPosition > -1)
                    {
                        fs.Position = firstPosition + 1;
                        matchCount = 1;
                        firstPosition = -1;
                    }
                    else
                    {
                        matchCount = 0;
                    }
                }
            }

            if (position == -1)
            {
                fs.Position = oldPos;
            }

            return position;
        }
    }
}
