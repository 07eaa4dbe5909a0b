/*
 * Loads a PNG from disk, adds a thumbnail of it to a ListBox, and keeps four per-edge lists of
 * boolean markers in pngFlag that describe which rows and columns stretch and which bound the
 * content area. The constructor fills those markers from a chunk already present in the file, if
 * one is found. DrawingPatch calls GetMap, which calls GetDiv. Together they turn the markers into
 * a grid of cells and lay the cells out at patchScale times the image size, giving three preview
 * images. processnptc rebuilds that grid, encodes the stretch ranges, the padding and one entry
 * per cell as a CRC-checked chunk, and writes a copy of the file with the chunk placed right after
 * the header.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Windows.Media.Effects;

namespace _9_patch
{
    class PngInfo
    {
        /// <summary>
        /// Thumbnail shown in the ListBox, inside gridShow, which sits inside a Border.
        /// </summary>
        public Image pngShow;
        public Grid gridShow;
        /// <summary>
        /// pngSource is the WPF copy that DrawingPatch crops cells from; MyImage is the GDI+ bitmap
        /// whose pixels checkColor and processnptc read.
        /// </summary>
        public BitmapImage pngSource;
        public System.Drawing.Bitmap MyImage;

        public string filePath;
        public string fileName;
        public string fileInfo;
        /// <summary>
        /// Size in whole kilobytes, truncated by integer division, so a 1500-byte file shows 1.
        /// </summary>
        public long fileSize;
        public int width;
        public int height;

        /// <summary>
        /// pngFlag[0] and pngFlag[1] hold one entry per row, pngFlag[2] and pngFlag[3] one per
        /// column. Entries 0 and 2 mark stretchable rows and columns; entries 1 and 3 mark the
        /// content (padding) area.
        /// </summary>
        public List<bool>[] pngFlag;
        /// <summary>
        /// Flattened start/end pairs, with an exclusive end, for each run of stretchable columns
        /// (xDiv) or rows (yDiv). GetDiv rebuilds them.
        /// </summary>
        public List<int> xDiv;
        public List<int> yDiv;
        /// <summary>
        /// Copies of xDiv and yDiv with 0 and the image edge added where missing, so that
        /// consecutive entries bound every grid cell.
        /// </summary>
        public List<int> tempxDiv;
        public List<int> tempyDiv;
        /// <summary>
        /// Target size factor for the previews. With 2, a 100-pixel-wide image is laid out 200
        /// pixels wide.
        /// </summary>
        public double patchScale = 2;
        public double pngSliderValue = 1;
        /// <summary>
        /// Previews: Z is stretched on both axes, X only horizontally, Y only vertically.
        /// </summary>
        public DrawingImage drawingImageSourceZ;
        public DrawingImage drawingImageSourceX;
        public DrawingImage drawingImageSourceY;

        /// <summary>
        /// Order is left, right, top, bottom; getPadding fills it.
        /// </summary>
        public int[] padding;

        /// <summary>
        /// Set by the constructor from getnpTcInfo: true when the file carried a chunk it could
        /// parse.
        /// </summary>
        public bool isnpTc;

        /// <summary>
        /// Cells indexed [row, column]. In both grids RadiusX and RadiusY hold a cell's left and
        /// top offsets rather than corner radii. map is in source pixels; newMap holds the
        /// stretched layout.
        /// </summary>
        public Rectangle[,] map;
        public Rectangle[,] newMap;
        /// <summary>
        /// 'Z' stretches on both axes, 'X' only horizontally (stretch column, fixed row), 'Y' only
        /// vertically, and 'O' is fixed.
        /// </summary>
        public char[,] mapFlag;

        public DrawingGroup imageDrawingsZ;
        public DrawingGroup imageDrawingsX;
        public DrawingGroup imageDrawingsY;
        //--------------------------------------
        long[] crc_table;

        public PngInfo(string Path, ListBox lb_temp)
        {
            this.xDiv = new List<int>();
            this.yDiv = new List<int>();
            this.padding = new int[4];
            this.filePath = Path;
            MemoryStream imageStream = new MemoryStream(File.ReadAllBytes(this.filePath));
            this.MyImage = new System.Drawing.Bitmap(imageStream);
            // Takes the text after the last backslash; with no backslash, LastIndexOf gives -1 and
            // the whole path is used.
            this.fileName = Path.Substring(Path.LastIndexOf(@"\") + 1);
            FileInfo myInfo = new FileInfo(this.filePath);
            this.fileSize = myInfo.Length / 1024;
            this.pngShow = new Image();
            this.pngSource = BitmapToBitmapImage(MyImage);
            this.width = pngSource.PixelWidth;
            this.height = pngSource.PixelHeight;
            this.fileInfo = "|  文件名: " + fileName + "　|　文件大小： " + fileSize + " KB　|　图片尺寸： " + pngSource.PixelWidth + "x" + pngSource.PixelHeight + "　|　缩放比例： ";

            this.pngShow.Source = pngSource;
            this.pngShow.Width = this.pngShow.Height = 60;
            this.pngShow.Effect = new DropShadowEffect();
            this.pngShow.HorizontalAlignment = HorizontalAlignment.Center;
            // Images larger than 60 on either side are scaled uniformly to fit the 60x60
            // thumbnail; smaller ones keep their natural size.
            if (pngSource.Width > 60 || pngSource.Height > 60)
            {
                this.pngShow.Stretch = Stretch.Uniform;
            }
            else
            {
                this.pngShow.Stretch = Stretch.None;
            }
            this.gridShow = new Grid();
            this.gridShow.Width = this.gridShow.Height = 72;
            Border border = new Border();
            border.BorderThickness = new Thickness(2);
            border.Margin = new Thickness(0, 0, 2, 0);
            border.Child = gridShow;
            gridShow.Children.Add(pngShow);
            // The ListBox receives the bordered grid, not this object.
            lb_temp.Items.Add(border);
            // Must run before getnpTcInfo, which writes into the lists sized here from width and
            // height.
            initFlag();
            if (getnpTcInfo(filePath))
            {
                isnpTc = true;
            }
            else
            {
                isnpTc = false;
            }
        }

        public static BitmapImage BitmapToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            MemoryStream ms = new MemoryStream();
            // Re-encodes the GDI+ bitmap as PNG in memory. BitmapImage then decodes a fresh stream
            // over those bytes; StreamSource is set between BeginInit and EndInit as the API
            // requires.
            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            BitmapImage bmpImage = new BitmapImage();
            bmpImage.BeginInit();
            bmpImage.StreamSource = new MemoryStream(ms.ToArray());
            bmpImage.EndInit();
            return bmpImage;
        }
        private void initFlag()
        {
            // Every marker starts false. For a 30x20 image, lists 0 and 1 get 20 entries and lists
            // 2 and 3 get 30.
            this.pngFlag = new List<bool>[4];
            for (int i = 0; i < 4; i++)
            {
                pngFlag[i] = new List<bool>();
                int j;
                if (i < 2)
                {
                    j = height;
                }
                else
                {
                    j = width;
                }
                for (int k = 0; k < j; k++)
                {
                    pngFlag[i].Add(false);
                }
            }
        }

        public void GetDiv()
        {
            this.xDiv.Clear();
            this.yDiv.Clear();
            // Each maximal run of true columns adds its start and exclusive end. With width 10 and
            // columns 3..5 true, xDiv becomes [3, 6].
            for (int i = 0; i < pngFlag[2].Count; i++)
            {
                int left = 0;
                int right = 0;
                if (pngFlag[2][i] == true)
                {
                    left = i;
                    int j = i + 1;
                    for (; j < pngFlag[2].Count; j++)
                    {
                        if (pngFlag[2][j] == false)
                        {
                            break;
                        }
                    }
                    right = j;
                    xDiv.Add(left);
                    xDiv.Add(right);
                    // Jumping to right is safe: that index is false or past the end, so the loop's
                    // i++ skips nothing that could start a run.
                    i = right;
                }
            }
            // Same scan over pngFlag[0] for stretchable rows.
            for (int i = 0; i < pngFlag[0].Count; i++)
            {
                int top = 0;
                int bottom = 0;
                if (pngFlag[0][i] == true)
                {
                    top = i;
                    int j = i + 1;
                    for (; j < pngFlag[0].Count; j++)
                    {
                        if (pngFlag[0][j] == false)
                        {
                            break;
                        }
                    }
                    bottom = j;
                    yDiv.Add(top);
                    yDiv.Add(bottom);
                    i = bottom;
                }
            }
        }
        public void GetMap()
        {
            // Refreshes xDiv and yDiv from the current markers before the grid is derived.
            GetDiv();
            bool isX = true;
            bool isY = true;
            tempxDiv = new List<int>(xDiv);
            tempyDiv = new List<int>(yDiv);
            if (tempxDiv.Count != 0)
            {
                // A stretch run that does not start at 0 means the first column cell is fixed, so
                // 0 is prepended and isX is cleared. Cells then alternate between stretch and
                // fixed, because maximal runs are always separated by fixed gaps. With width 10
                // and xDiv [3, 6], tempxDiv becomes [0, 3, 6, 10], giving fixed, stretch, fixed.
                if (tempxDiv[0] != 0)
                {
                    tempxDiv.Insert(0, 0);
                    isX = false;
                }
                if (tempxDiv[tempxDiv.Count - 1] != width)
                {
                    tempxDiv.Add(width);
                }
            }
            else
            {
                // With no stretch columns, the whole width is one fixed cell.
                tempxDiv.Insert(0, width);
                tempxDiv.Insert(0, 0);
                isX = false;
            }
            if (tempyDiv.Count != 0)
            {
                if (tempyDiv[0] != 0)
                {
                    tempyDiv.Insert(0, 0);
                    isY = false;
                }
                if (tempyDiv[tempyDiv.Count - 1] != height)
                {
                    tempyDiv.Add(height);
                }
            }
            else
            {
                tempyDiv.Insert(0, height);
                tempyDiv.Insert(0, 0);
                isY = false;
            }
            // One cell between each pair of consecutive boundaries: rows from tempyDiv, columns
            // from tempxDiv.
            this.map = new Rectangle[tempyDiv.Count - 1, tempxDiv.Count - 1];
            this.newMap = new Rectangle[tempyDiv.Count - 1, tempxDiv.Count - 1];
            mapFlag = new char[tempyDiv.Count - 1, tempxDiv.Count - 1];
            bool tempFlag = isY;
            for (int i = 0; i < tempyDiv.Count - 1; i++)
            {
                bool tempFlag2 = isX;
                for (int j = 0; j < tempxDiv.Count - 1; j++)
                {
                    map[i, j] = new Rectangle();
                    newMap[i, j] = new Rectangle();
                    map[i, j].RadiusX = tempxDiv[j];
                    map[i, j].RadiusY = tempyDiv[i];
                    map[i, j].Width = tempxDiv[j + 1] - tempxDiv[j];
                    map[i, j].Height = tempyDiv[i + 1] - tempyDiv[i];
                    // The row parity (tempFlag) and column parity (tempFlag2) together pick the
                    // cell's letter; each flips after every row or column.
                    if (!tempFlag2 && !tempFlag)
                    {
                        mapFlag[i, j] = 'O';
                    }
                    if (tempFlag2 && tempFlag)
                    {
                        mapFlag[i, j] = 'Z';
                    }
                    if (tempFlag2 && !tempFlag)
                    {
                        mapFlag[i, j] = 'X';
                    }
                    if (!tempFlag2 && tempFlag)
                    {
                        mapFlag[i, j] = 'Y';
                    }
                    tempFlag2 = !tempFlag2;
                }
                tempFlag = !tempFlag;
            }

            // Within each row, the stretch cells absorb all the extra width. dx is (scaled width
            // minus fixed width) / stretch width. With width 10, 3 stretch pixels and patchScale
            // 2, dx = (20 - 7) / 3 ≈ 4.33, so the stretch cell becomes 13 pixels and the row
            // totals 20. A row with no stretch cells gives sum 0, but then dx is never applied.
            for (int k = 0; k < tempyDiv.Count - 1; k++)//行 计算X放大倍数
            {
                Double sum = 0;
                int j;
                for (j = 0; j < tempxDiv.Count - 1; j++)
                {
                    // -1 marks a new left offset that has not been set yet.
                    newMap[k, j].RadiusX = -1;
                    if (mapFlag[k, j] == 'Z' || mapFlag[k, j] == 'X')
                    {
                        sum += map[k, j].Width;
                    }
                }
                double dx = ((width * patchScale) - (width - sum)) / sum;
                for (j = 0; j < tempxDiv.Count - 1; j++)
                {
                    if (mapFlag[k, j] == 'Z' || mapFlag[k, j] == 'X')
                    {
                        if (newMap[k, j].RadiusX < 0)
                        {
                            newMap[k, j].RadiusX = map[k, j].RadiusX;
                        }
                        newMap[k, j].Width = map[k, j].Width * dx;
                        // Each stretched cell shifts every later cell in the row right by its
                        // growth, and the shifts add up. With cells at 0, 3 and 6 and the middle
                        // one growing from 3 to 13, the last cell moves from 6 to 16.
                        for (int t = j + 1; t < tempxDiv.Count - 1; t++)
                        {
                            if (newMap[k, t].RadiusX < 0)
                            {
                                newMap[k, t].RadiusX = map[k, t].RadiusX + newMap[k, j].Width - map[k, j].Width;
                            }
                            else
                            {
                                newMap[k, t].RadiusX = newMap[k, t].RadiusX + newMap[k, j].Width - map[k, j].Width;
                            }
                        }
                    }
                    else
                    {
                        // Fixed cells keep their width. Their left offset is the original one, or
                        // the value already shifted by earlier stretch cells.
                        if (newMap[k, j].RadiusX < 0)
                        {
                            newMap[k, j].RadiusX = map[k, j].RadiusX;
                        }
                        newMap[k, j].Width = map[k, j].Width;
                    }
                }
            }
            // Same layout down each column: heights scale by dy and later cells shift down.
            for (int k = 0; k < tempxDiv.Count - 1; k++)//列 计算Y放大倍数
            {
                Double sum = 0;
                int i;
                for (i = 0; i < tempyDiv.Count - 1; i++)
                {
                    newMap[i, k].RadiusY = -1;
                    if (mapFlag[i, k] == 'Z' || mapFlag[i, k] == 'Y')
                    {
                        sum += map[i, k].Height;
                    }
                }
                double dy = ((height * patchScale) - (height - sum)) / sum;
                for (i = 0; i < tempyDiv.Count - 1; i++)
                {
                    if (mapFlag[i, k] == 'Z' || mapFlag[i, k] == 'Y')
                    {
                        if (newMap[i, k].RadiusY < 0)
                        {
                            newMap[i, k].RadiusY = map[i, k].RadiusY;
                        }
                        newMap[i, k].Height = map[i, k].Height * dy;
                        for (int t = i + 1; t < tempyDiv.Count - 1; t++)
                        {
                            if (newMap[t, k].RadiusY < 0)
                            {
                                newMap[t, k].RadiusY = map[t, k].RadiusY + newMap[i, k].Height - map[i, k].Height;
                            }
                            else
                            {
                                newMap[t, k].RadiusY = newMap[t, k].RadiusY + newMap[i, k].Height - map[i, k].Height;
                            }
                        }
                    }
                    else
                    {
                        if (newMap[i, k].RadiusY < 0)
                        {
                            newMap[i, k].RadiusY = map[i, k].RadiusY;
                        }
                        newMap[i, k].Height = map[i, k].Height;
                    }
                }
            }
        }
        public void DrawingPatch()
        {
            this.GetMap();

            //z
            this.imageDrawingsZ = new DrawingGroup();
            for (int i = 0; i <= map.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= map.GetUpperBound(1); j++)
                {
                    // Each cell is cut from the source at its original rectangle and drawn at its
                    // newMap rectangle, so stretch cells are scaled while fixed cells are only
                    // moved.
                    CroppedBitmap between = new CroppedBitmap(pngSource, new Int32Rect((int)map[i, j].RadiusX, (int)map[i, j].RadiusY, (int)map[i, j].Width, (int)map[i, j].Height));

                    ImageDrawing image = new ImageDrawing();
                    image.Rect = new Rect(newMap[i, j].RadiusX, newMap[i, j].RadiusY, newMap[i, j].Width, newMap[i, j].Height);
                    image.ImageSource = between;

                    imageDrawingsZ.Children.Add(image);
                }
            }
            // Nearest-neighbour scaling keeps stretched pixels sharp instead of blending
            // neighbours. Freeze makes the finished group immutable before it is wrapped in a
            // DrawingImage.
            RenderOptions.SetBitmapScalingMode(imageDrawingsZ, BitmapScalingMode.NearestNeighbor);
            imageDrawingsZ.Freeze();
            drawingImageSourceZ = new DrawingImage(imageDrawingsZ);

            //x
            this.imageDrawingsX = new DrawingGroup();
            for (int i = 0; i <= map.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= map.GetUpperBound(1); j++)
                {
                    CroppedBitmap between = new CroppedBitmap(pngSource,
                        new Int32Rect((int)map[i, j].RadiusX, (int)map[i, j].RadiusY, (int)map[i, j].Width, (int)map[i, j].Height));

                    ImageDrawing image = new ImageDrawing();
                    // Uses the stretched horizontal placement with the original vertical
                    // placement.
                    image.Rect = new Rect(newMap[i, j].RadiusX, map[i, j].RadiusY, newMap[i, j].Width, map[i, j].Height);
                    image.ImageSource = between;

                    imageDrawingsX.Children.Add(image);
                }
            }
            RenderOptions.SetBitmapScalingMode(imageDrawingsX, BitmapScalingMode.NearestNeighbor);
            imageDrawingsX.Freeze();
            drawingImageSourceX = new DrawingImage(imageDrawingsX);

            //y
            this.imageDrawingsY = new DrawingGroup();
            for (int i = 0; i <= map.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= map.GetUpperBound(1); j++)
                {
                    CroppedBitmap between = new CroppedBitmap(pngSource, new Int32Rect((int)map[i, j].RadiusX, (int)map[i, j].RadiusY, (int)map[i, j].Width, (int)map[i, j].Height));
                    ImageDrawing image = new ImageDrawing();
                    // Uses the original horizontal placement with the stretched vertical
                    // placement.
                    image.Rect = new Rect(map[i, j].RadiusX, newMap[i, j].RadiusY, map[i, j].Width, newMap[i, j].Height);
                    image.ImageSource = between;
                    imageDrawingsY.Children.Add(image);
                }
            }
            RenderOptions.SetBitmapScalingMode(imageDrawingsY, BitmapScalingMode.NearestNeighbor);
            imageDrawingsY.Freeze();
            drawingImageSourceY = new DrawingImage(imageDrawingsY);
        }
        /// <summary>
        /// 保存文件
        /// </summary>
        /// <param name="richTextBox1"></param>
        /// <param name="saveFilePath"></param>
        public void processnptc(RichTextBox richTextBox1, string saveFilePath)
        {
            if (this.MyImage == null)
            {
                return;
            }
            // Rebuilds xDiv, yDiv and map from the current markers so that what is written matches
            // the previews.
            this.DrawingPatch();
            List<byte> temp = new List<byte>();

            // Chunk type: the same 4-byte value, 0x6e705463, that getnpTcInfo searches for. It is
            // followed by a zero byte, then one byte each for the xDiv count, the yDiv count and
            // the cell count.
            temp.Add(0x6e);
            temp.Add(0x70);
            temp.Add(0x54);
            temp.Add(0x63);
            temp.Add(0x00);
            temp.Add((byte)xDiv.Count);
            temp.Add((byte)yDiv.Count);
            temp.Add((byte)((map.GetUpperBound(0) + 1) * (map.GetUpperBound(1) + 1)));
            //以上 上加4 byte 保证和android 相同
            this.addByte(temp, 0);
            this.addByte(temp, 0);
            // Padding is computed from the markers only now, just before it is written.
            this.getPadding();
            for (int i = 0; i < 4; i++)
            {
                this.addByte(temp, this.padding[i]);
            }
            //--------------------------------------------
            this.addByte(temp, 0);
            for (int i = 0; i < xDiv.Count; i++)
            {
                addByte(temp, xDiv[i]);
            }
            //--------------------------------------------
            for (int i = 0; i < yDiv.Count; i++)
            {
                this.addByte(temp, yDiv[i]);
            }
            //--------------------------------------------
            for (int i = 0; i <= map.GetUpperBound(0); i++)//行
            {
                for (int j = 0; j <= map.GetUpperBound(1); j++)//列
                {
                    int type = checkColor((int)map[i, j].RadiusX, (int)map[i, j].RadiusY, (int)map[i, j].Width, (int)map[i, j].Height);
                    if (type == 0)
                    {
                        this.addByte(temp, 0x00);
                    }
                    else
                    {
                        if (type == 1)
                        {
                            this.addByte(temp, 0x01);
                        }
                        else
                        {
                            if (type == 2)
                            {
                                // Written as A, R, G, B of the top-left pixel; every pixel in the
                                // cell equals it.
                                System.Drawing.Color c = MyImage.GetPixel((int)map[i, j].RadiusX, (int)map[i, j].RadiusY);
                                temp.Add(c.A);
                                temp.Add(c.R);
                                temp.Add(c.G);
                                temp.Add(c.B);
                            }
                            else
                            {
                                // checkColor returns -1 only when MyImage is null. In that case
                                // nothing is written.
                                MessageBox.Show("糟糕，检查颜色失败！");
                                return;
                            }

                        }
                    }
                }
            }
            //--------------------------------------------
            //cLen 几节
            int cLen = temp.Count - 4;
            byte[] cLenTemp = new byte[4];
            int index = 3;
            while ((cLen > 0) && (index >= 0))
            {
                cLenTemp[index] = (byte)(cLen % 256);
                cLen /= 256;
                index--;
            }
            for (int i = 3; i >= 0; i--)
            {
                temp.Insert(0, cLenTemp[i]);
            }
            // The CRC covers type and data but not the length bytes, completing a
            // length/type/data/CRC chunk.
            long ch = checksum(temp.ToArray(), 4, temp.Count - 4);
            this.addByte(temp, ch);
            FileStream t_fs = new FileStream(this.filePath, FileMode.Open, FileAccess.Read);
            byte[] orgFile = new byte[t_fs.Length];
            t_fs.Read(orgFile, 0, orgFile.Length);
            t_fs.Close();
            bool idatFlag = false;
            int k;
            // Finds the first occurrence of the IDAT type tag.
            for (k = 0; k < orgFile.Length - 3; k++)
            {
                int t = this.getInt(orgFile, k);
                if (t.Equals(0x49444154))
                {
                    idatFlag = true;
                    break;
                }
            }
            if (!idatFlag)
            {
                MessageBox.Show("IDAT not Found!");
                return;
            }
            // Moves back to the length field, so k is the start of that chunk.
            k -= 4;
            //--------------------------------------------
            //将*.9文件的开头部分添加到List--IHDR131-IHDR328
            List<byte> save = new List<byte>();
            // The first 33 bytes are the 8-byte PNG signature plus the 25-byte IHDR chunk (length,
            // type, 13 data bytes, CRC).
            for (int i = 0; i < 33; i++)
            {
                save.Add(orgFile[i]);
            }
            //--------------------------------------------
            //将nptc部分添加到List--IDAT字节前的四个字符开始
            for (int i = 0; i < temp.Count; i++)
            {
                save.Add(temp[i]);
            }
            //--------------------------------------------
            //将IHDR与IDAT之间的其他块添加到List--旧的nptc块除外
            for (int i = 33; i < k; i += this.getInt(orgFile, i) + 12)
            {
                if (this.getInt(orgFile, i + 4) != 0x6e705463)
                {
                    for (int n = i; n < i + this.getInt(orgFile, i) + 12; n++)
                    {
                        save.Add(orgFile[n]);
                    }
                }
            }
            //--------------------------------------------
            //将*.9文件的结尾部分添加到List--IDAT字节之后的数据
            for (int i = k; i < orgFile.Length; i++)
            {
                save.Add(orgFile[i]);
            }
            if (File.Exists(saveFilePath))
            {
                // Truncate clears the existing file so that no bytes remain from a longer previous
                // version.
                FileStream fs = new FileStream(saveFilePath, FileMode.Truncate, FileAccess.Write);
                fs.Write(save.ToArray(), 0, save.Count);
                fs.Close();
            }
            else
            {
                FileStream fs = new FileStream(saveFilePath, FileMode.OpenOrCreate, FileAccess.Write);
                fs.Write(save.ToArray(), 0, save.Count);
                fs.Close();
            }

        }
        /// <summary>
        /// Returns -1 without a bitmap, 1 if any pixel differs from the top-left one, 0 if the cell
        /// is uniform with alpha 0, and 2 if it is uniform with nonzero alpha.
        /// </summary>
        private int checkColor(int x, int y, int width, int height)
        {
            if (this.MyImage == null)
            {
                return -1;
            }
            bool fIdentical = true;
            System.Drawing.Color c = MyImage.GetPixel(x, y);
            for (int i = 0; i < height; i++)
            {
                for (int j = 0; j < width; j++)
                {

                    // Stops at the first differing pixel; the outer break then ends the row loop.
                    if (!MyImage.GetPixel(x + j, y + i).Equals(c))
                    {
                        fIdentical = false;
                        break;
                    }
                }
                if (!fIdentical)
                {
                    break;
                }
            }
            if (fIdentical == false)
            {
                return 1;
            }
            else
            {
                if (c.A == 0)
                {
                    return 0;
                }
                else
                {
                    return 2;
                }
            }
        }

        private void addByte(List<byte> t, long num)
        {
            // Writes the low 32 bits as 4 big-endian bytes, so 0x1234 becomes 00 00 12 34. Zero or
            // a negative value leaves all four bytes zero.
            byte[] bytes = new byte[4];
            int index = 3;
            while (num > 0 && index >= 0)
            {
                bytes[index] = (byte)(num % 256);
                num /= 256;
                index--;
            }
            for (int i = 0; i < 4; i++)
            {
                t.Add(bytes[i]);
            }
        }
        /// <summary>
        /// 计算出crc
        /// </summary>
        private void make_crc_table()
        {
            // Table for the reflected CRC-32 with polynomial 0xEDB88320, as used by PNG chunks.
            // Each entry is byte i passed through 8 shift-and-xor rounds; long keeps the values
            // non-negative.
            this.crc_table = new long[256];

            for (long i = 0; i < 256; i++)
            {
                long c = i;
                for (long j = 0; j < 8; j++)
                {
                    if ((c & 1) == 1)
                    {
                        c = 0xedb88320 ^ (c >> 1);
                    }
                    else
                    {
                        c = c >> 1;
                    }
                }
                crc_table[i] = c;
            }
        }
        private long update_crc(byte[] buf, long off, long len)
        {
            // Starts from all ones and performs one table lookup per byte over buf[off, off +
            // len).
            long c = 0xffffffff;
            if (crc_table == null)
            {
                this.make_crc_table();
            }
            for (long i = off; i < len + off; i++)
            {
                c = crc_table[(c ^ buf[i]) & 0xff] ^ (c >> 8);
            }
            return c;
        }
        public long checksum(byte[] buf, int off, int len)
        {
            // The final XOR with all ones produces the standard CRC-32 value stored after a chunk.
            return update_crc(buf, off, len) ^ 0xffffffff;
        }
        private int getInt(byte[] data, int p)
        {
            // Reads 4 bytes at p as a big-endian int. The caller must keep p + 3 in range; a high
            // byte of 0x80 or more gives a negative result.
            return (data[p] << 24) | (data[p + 1] << 16) | (data[p + 2] << 8) | data[p + 3];
        }

        /// <summary>
        /// 返回padding
        /// </summary>
        public void getPadding()
        {
            // initFlag sizes lists 2 and 3 to the width, so the checkPadding fallback runs only
            // for a zero-width image; the same holds for rows below.
            if (pngFlag[3].Count != 0)
            {
                checkDroidPadding(pngFlag[3], out this.padding[0], out this.padding[1]);
            }
            else
            {
                checkPadding(pngFlag[2], out this.padding[0], out this.padding[1]);
            }
            if (pngFlag[1].Count != 0)
            {
                checkDroidPadding(pngFlag[1], out this.padding[2], out this.padding[3]);
            }
            else
            {
                checkPadding(pngFlag[0], out this.padding[2], out this.padding[3]);
            }
        }
        private void checkPadding(List<bool> x, out int a, out int b)
        {
            // Uses the first run of true entries: a is its start and b is the count of entries
            // after it. For 10 entries with 2..6 true, a = 2 and b = 10 - 7 = 3. With no true
            // entry, both are 0.
            a = b = -1;
            for (int i = 0; i < x.Count; i++)
            {
                int right;
                int left;
                if (x[i] == true)
                {
                    left = i;
                    int j = i + 1;
                    for (; j < x.Count; j++)
                    {
                        if (x[j] == false)
                        {
                            break;
                        }
                    }
                    right = j;
                    a = left;
                    b = (x.Count - right);
                }
                if (b >= 0 && a >= 0)
                {
                    break;
                }
            }
            if (b < 0 || a < 0)
            {
                a = 0;
                b = 0;
            }
        }
        public void checkDroidPadding(List<bool> x, out int a, out int b)
        {
            // Collects each run of false entries as a point (start, exclusive end).
            List<System.Windows.Point> t = new List<System.Windows.Point>();
            a = b = -1;
            for (int i = 0; i < x.Count; i++)
            {
                int left, right;
                if (x[i] == false)//设置为LEFT变量
                {
                    left = i;
                    int j = i + 1;
                    for (; j < x.Count; j++)
                    {
                        if (x[j] == true)
                        {
                            break;
                        }
                    }
                    right = j;
                    t.Add(new System.Windows.Point(left, right));
                    // Index right is true or past the end, so skipping it misses no run.
                    i = right;
                }
            }
            if (t.Count == 0)
            {
                a = 0;
                b = 0;
            }
            else
            {
                // A single run starting at 0 is the left (or top) margin, unless it covers the
                // whole list, meaning there are no markers. A single run elsewhere is the right
                // (or bottom) margin. With two or more runs, the first and last give the margins
                // and any middle runs are ignored. For 10 entries with 2..6 true, the runs are (0,
                // 2) and (7, 10), so a = 2 and b = 3.
                if (t.Count == 1)
                {
                    if (t[0].X == 0)
                    {
                        if ((t[0].Y - t[0].X) != x.Count)
                        {
                            a = (int)(t[0].Y - t[0].X);
                        }
                        else
                        {
                            a = 0;
                        }
                        b = 0;
                    }
                    else
                    {
                        a = 0;
                        b = (int)(t[0].Y - t[0].X);
                    }
                }
                else
                {
                    a = (int)(t[0].Y - t[0].X);
                    b = (int)(t[t.Count - 1].Y - t[t.Count - 1].X);
                }
            }
        }
        /// <summary>
        /// 判断是否为9.png
        /// </summary>
        /// <param name="pngPath"></param>
        /// <returns></returns>
        private bool getnpTcInfo(string pngPath)
        {
            // Reads the whole file and finds the first occurrence of the chunk type that
            // processnptc writes.
            bool f = false;
            FileStream t_fs = new FileStream(pngPath, FileMode.Open, FileAccess.Read);
            byte[] data = new byte[t_fs.Length];
            t_fs.Read(data, 0, data.Length);
            t_fs.Close();
            int i;
            for (i = 0; i < data.Length - 3; i++)
            {
                int t = this.getInt(data, i);
                if (t.Equals(0x6e705463))
                {
                    f = true;
                    break;
                }
            }
            if (!f)
            {
                return false;
            }
            else
            {
                // data[i - 1] is the low byte of the big-endian length field just before the type.
                // This checks that the type and data fit in the file.
                if (i < 1 || (long)i + data[i - 1] + 4 > data.Length)
                {
                    return false;
                }
                long ch = checksum(data, i, data[i - 1] + 4);
                #region
                // Byte p is the zero byte; p + 1, p + 2 and p + 3 are the xDiv count, the yDiv
                // count and the cell count.
                int p = i + 4;
                if ((long)p + 4 > data.Length)
                {
                    return false;
                }
                int x = data[p + 1];
                int y = data[p + 2];
                int color = data[p + 3];
                // Skips those 4 bytes and the two zero ints to reach the padding. The check below
                // covers 16 padding bytes, the 4-byte gap and 4 bytes per div.
                p = p + 4 + 8;
                if ((long)p + 16 + 4 + 4L * (x + y) > data.Length)
                {
                    return false;
                }
                List<int> padding = new List<int>();
                for (int k = 0; k < 4; k++)
                {
                    padding.Add(this.getInt(data, p));
                    p += 4;
                }
                // Padding is turned back into content markers: columns from left padding up to
                // width minus right padding. The subtraction is done in long and then clamped to
                // an int and to the list length. With width 30 and padding 4 and 6, columns 4..23
                // become true.
                int padEndX = Math.Min((int)Math.Max(Math.Min((long)width - padding[1], int.MaxValue), int.MinValue), pngFlag[3].Count);
                for (int k = Math.Max(padding[0], 0); k < padEndX; k++)
                {
                    this.pngFlag[3][k] = true;
                }
                // Same for rows, from top padding to height minus bottom padding.
                int padEndY = Math.Min((int)Math.Max(Math.Min((long)height - padding[3], int.MaxValue), int.MinValue), pngFlag[1].Count);
                for (int k = Math.Max(padding[2], 0); k < padEndY; k++)
                {
                    this.pngFlag[1][k] = true;
                }
                // Skips the zero int written before the divs.
                p += 4;
                List<int> TempxDiv = new List<int>();
                for (int k = 0; k < x; k++)
                {
                    TempxDiv.Add(this.getInt(data, p));
                    p += 4;
                }
                // Each start/end pair marks stretch columns true, clamped to the list. An odd
                // trailing value is read but not used as a range.
                for (int k = 0; k + 1 < x; k += 2)
                {
                    int divEnd = Math.Min(TempxDiv[k + 1], pngFlag[2].Count);
                    for (int n = Math.Max(TempxDiv[k], 0); n < divEnd; n++)
                    {
                        this.pngFlag[2][n] = true;
                    }
                }
                List<int> TempyDiv = new List<int>();
                for (int k = 0; k < y; k++)
                {
                    TempyDiv.Add(this.getInt(data, p));
                    p += 4;
                }
                // Same for stretch rows in pngFlag[0]. The per-cell entries after the divs are not
                // read.
                for (int k = 0; k + 1 < y; k += 2)
                {
                    int divEnd = Math.Min(TempyDiv[k + 1], pngFlag[0].Count);
                    for (int n = Math.Max(TempyDiv[k], 0); n < divEnd; n++)
                    {
                        this.pngFlag[0][n] = true;
                    }
                }
                #endregion
                return true;
            }
        }
    }
}
