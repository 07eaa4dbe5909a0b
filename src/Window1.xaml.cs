/*
 * Runs the main editor window for nine-patch PNGs: loaded images sit in a list box, and for the
 * selected one the user paints on/off flags along four edge strips, previews the stretched result
 * and writes out .9.png files. Each image's state lives in a PngInfo element in the pngInfo list,
 * which is kept index-aligned with lb_png.Items, so nearly every handler reads
 * pngInfo[lb_png.SelectedIndex]. Edits to the flags go through reDrawFlag, which repaints one
 * strip and the patch overlay, and then showPreview, which rebuilds the three preview images. The
 * zoom, preview-scale and brush sliders feed the pixel arithmetic used by the mouse handlers.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace _9_patch
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// One entry per list-box item, in the same order; delete and add keep both collections in
        /// step so a selected index addresses both.
        /// </summary>
        List<PngInfo> pngInfo = new List<PngInfo>();

        /// <summary>
        /// True while left Shift is held; it turns a left-button paint into an erase.
        /// </summary>
        bool Shift = false;

        /// <summary>
        /// List index of the image chosen with Ctrl+C, or -1 before any copy; the flags are read
        /// from that index only when Ctrl+V is pressed.
        /// </summary>
        int copySource = -1;
        int copyTarget = -1;

        public Window1()
        {
            this.InitializeComponent();

            // Nearest-neighbour scaling keeps each source pixel a sharp square when zoomed, so
            // painted flags line up with visible pixel blocks.
            RenderOptions.SetBitmapScalingMode(png_processing, BitmapScalingMode.NearestNeighbor);
            RenderOptions.SetBitmapScalingMode(imgPatchZ, BitmapScalingMode.NearestNeighbor);
        }

        /// <summary>
        /// 滑动条
        /// </summary>
        private void png_slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider fires during start-up and after the last image is removed, when there is
            // no element to update.
            if (pngInfo.Count == 0) return;

            // The zoom is stored per image so switching back to it restores the same
            // magnification.
            pngInfo[lb_png.SelectedIndex].pngSliderValue = png_slider.Value;
            lb_pngInfo.Content = pngInfo[lb_png.SelectedIndex].fileInfo + png_slider.Value + "x";

            // The brush cursor spans brush_size image pixels at the current zoom, e.g. brush 3 at
            // 4x gives a 12-unit cursor.
            recBrush_0.Height = recBrush_1.Height = brush_size.Value * png_slider.Value;
            recBrush_2.Width = recBrush_3.Width = brush_size.Value * png_slider.Value;

            // The image and its overlay are sized to pixel size times zoom, e.g. a 20x30 image at
            // 4x becomes 80x120.
            PatchArea.Width = png_processing.Width = pngInfo[lb_png.SelectedIndex].width * e.NewValue;
            PatchArea.Height = png_processing.Height = pngInfo[lb_png.SelectedIndex].height * e.NewValue;

            // Flag marks are positioned in zoomed units, so every strip must be rebuilt after a
            // zoom change.
            for (int i = 0; i < 4; i++)
            {
                reDrawFlag(i);
            }
        }

        /// <summary>
        /// 鼠标在矩形条上按下并移动的行为
        /// </summary>
        private void Rectangle_MouseMove(object sender, MouseEventArgs e)
        {
            // The sender is one of the edge canvases whose name ends in "_<n>"; the number after
            // the underscore selects both the flag list and the brush cursor.
            if (lb_png.Items.Count < 1) return;

            String name = ((Canvas)sender).Name;
            int index = int.Parse(name.Split(new char[] { '_' })[1]);
            

            Point point = e.GetPosition((Canvas)sender);
            int x = (int)point.X;
            lb_x.Content = x;
            int y = (int)point.Y;
            lb_y.Content = y;

            Rectangle[] recList = new Rectangle[4];
            recList[0] = recBrush_0;
            recList[1] = recBrush_1;
            recList[2] = recBrush_2;
            recList[3] = recBrush_3;
            
            // Strips 2 and 3 run horizontally (they are indexed by column), strips 0 and 1
            // vertically (indexed by row).
            recList[index].Visibility = Visibility.Visible;


            if (index >= 2)
            {
                // The guide line and cursor follow the pointer only while it is within the zoomed
                // image extent, so they stop at the image edge.
                if (point.X <= pngInfo[lb_png.SelectedIndex].width * png_slider.Value)
                {
                    Xline.Margin = new Thickness(point.X, 0, 0, 0);  
                    Canvas.SetLeft(recList[index], point.X);
                }

            }
            else
            {
                if (point.Y <= pngInfo[lb_png.SelectedIndex].height * png_slider.Value)
                {
                    Yline.Margin = new Thickness(0, point.Y, 0, 0);
                    Canvas.SetTop(recList[index], point.Y);
                }

            }


            bool flag;
            // Left button without Shift paints; right button, or left with Shift, erases; with no
            // button pressed the move only updated the cursor.
            if (e.LeftButton == MouseButtonState.Pressed && !Shift)
            {
                flag = true;
            }
            else if (e.RightButton == MouseButtonState.Pressed || (e.LeftButton == MouseButtonState.Pressed && Shift))
            {
                flag = false;
            }
            else
            {
                return;
            }


            if (index >= 2)
            {
                Xline.Margin = new Thickness(point.X, 0, 0, 0);
                // Pointer position is converted to a source pixel by dividing by the whole-number
                // zoom, e.g. x=37 at 4x gives column 9.
                int verIndex = x / (int)png_slider.Value;
                // A position past the last pixel is pulled back to the last pixel, so dragging
                // just beyond the edge still marks it.
                int startIndex = (verIndex >= pngInfo[lb_png.SelectedIndex].width) ? pngInfo[lb_png.SelectedIndex].width - 1 : verIndex;

                // The brush covers brushSize consecutive pixels from the start, cut off at the
                // image edge: column 9 with brush 3 marks 9, 10 and 11.
                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].width; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = flag;
                }

            }
            else
            {
                Yline.Margin = new Thickness(0, point.Y, 0, 0);
                int horIndex = y / (int)png_slider.Value;
                int startIndex = (horIndex >= pngInfo[lb_png.SelectedIndex].height) ? pngInfo[lb_png.SelectedIndex].height - 1 : horIndex;

                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].height; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = flag;
                }
            }

            // Only the touched strip is redrawn, then the preview is rebuilt from the updated
            // flags.
            reDrawFlag(index);
            showPreview();
        }



        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (lb_png.Items.Count < 1) return;

            // Shift+click is routed to the erase handler so it behaves exactly like a right click.
            if (Shift)
            {
                Rectangle_MouseRightButtonDown(sender, e);
                return;
            }

            String name = ((Canvas)sender).Name;
            int index = int.Parse(name.Split(new char[] { '_' })[1]);
            int horIndex;
            int verIndex;

            Point point = e.GetPosition((Canvas)sender);
            int x = (int)point.X;
            lb_x.Content = x;
            int y = (int)point.Y;
            lb_y.Content = y;


            if (index >= 2)
            {
                verIndex = x / (int)png_slider.Value;
                int startIndex = (verIndex >= pngInfo[lb_png.SelectedIndex].width) ? pngInfo[lb_png.SelectedIndex].width - 1 : verIndex;

                // Clicks whose computed start lies outside the strip leave the flags untouched and
                // skip the redraw.
                if (startIndex > pngInfo[lb_png.SelectedIndex].pngFlag[index].Count || startIndex < 0) return;

                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].width; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = true;
                }

            }
            else
            {
                horIndex = y / (int)png_slider.Value;
                int startIndex = (horIndex >= pngInfo[lb_png.SelectedIndex].height) ? pngInfo[lb_png.SelectedIndex].height - 1 : horIndex ;

                if (startIndex > pngInfo[lb_png.SelectedIndex].pngFlag[index].Count || startIndex < 0) return;

                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].height; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = true;
                }
            }

            reDrawFlag(index);
            showPreview();
        }

        /// <summary>
        /// 鼠标离开原始图片显示区域的行为
        /// </summary>
        private void Rectangle_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a strip resets both guide lines and hides all four brush cursors, whichever
            // strip was left.
            Xline.Margin = Yline.Margin = new Thickness(0);
            

            recBrush_0.Visibility = recBrush_1.Visibility = recBrush_2.Visibility = recBrush_3.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// 鼠标右键取消
        /// </summary>
        private void Rectangle_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Mirrors the left-button handler but writes false, clearing the brush's run of
            // pixels.
            if (lb_png.Items.Count < 1) return;

            String name = ((Canvas)sender).Name;
            int index = int.Parse(name.Split(new char[] { '_' })[1]);
            int horIndex;
            int verIndex;

            Point point = e.GetPosition((Canvas)sender);
            int x = (int)point.X;
            lb_x.Content = x;
            int y = (int)point.Y;
            lb_y.Content = y;


            if (index >= 2)
            {
                verIndex = x / (int)png_slider.Value;
                int startIndex = (verIndex >= pngInfo[lb_png.SelectedIndex].width) ? pngInfo[lb_png.SelectedIndex].width - 1 : verIndex;

                if (startIndex > pngInfo[lb_png.SelectedIndex].pngFlag[index].Count || startIndex < 0) return;

                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].width; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = false;
                }

            }
            else
            {
                horIndex = y / (int)png_slider.Value;
                int startIndex = (horIndex >= pngInfo[lb_png.SelectedIndex].height) ? pngInfo[lb_png.SelectedIndex].height - 1 : horIndex;


                if (startIndex > pngInfo[lb_png.SelectedIndex].pngFlag[index].Count || startIndex < 0) return;

                for (int i = startIndex; i < startIndex + brush_size.Value && i < pngInfo[lb_png.SelectedIndex].height; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = false;
                }
            }

            reDrawFlag(index);
            showPreview();
        }

        /// <summary>
        /// 清空全部NTPC标记的ComboBox改变事件
        /// </summary>
        private void cb_set_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Item 0 of the combo box acts as an idle prompt; item n targets strip n-1, and the
            // fifth choice (index 4) targets all four strips.
            int index = ((ComboBox)sender).SelectedIndex - 1;
            // Resetting to item 0 raises this event again; that pass sees index -1 and returns
            // here.
            if ( index < 0 ||  lb_png.SelectedIndex < 0) { ((ComboBox)sender).SelectedIndex = 0; return; } 

            bool _set = false;
            String name = ((ComboBox)sender).Name;
            // A combo box named "*_select" sets every flag; any other name clears them.
            if (name.Split(new char[] { '_' })[1] == "select")
            {
                _set = true;
            }


            if (index == 4) 
            {
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < pngInfo[lb_png.SelectedIndex].pngFlag[i].Count; j++)
                    {
                        pngInfo[lb_png.SelectedIndex].pngFlag[i][j] = _set;
                    }

                    reDrawFlag(i);
                }
            }
            else
            {
                for (int i = 0; i < pngInfo[lb_png.SelectedIndex].pngFlag[index].Count; i++)
                {
                    pngInfo[lb_png.SelectedIndex].pngFlag[index][i] = _set;
                }

                reDrawFlag(index);
            }

            ((ComboBox)sender).SelectedIndex = 0;

            // The current preview scale is stored on the image before the preview is rebuilt.
            pngInfo[lb_png.SelectedIndex].patchScale = preview_silder.Value;

            showPreview();
        }

        private void miOpen_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.InitialDirectory = @"D:\TestPNG";
            dialog.DefaultExt = "*.*";
            dialog.Filter = "png文件(.png)|*.png|全部文件(.*)|*.*";
            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
           
            
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                String[] fileNames = dialog.FileNames;
                foreach (String item in fileNames)
                {
                    // Only files ending in .png (case-insensitive) are added; other picks from the
                    // all-files filter are dropped.
                    if (item.EndsWith(".png", true, null))
                    {
                        AddPng(item);
                    }
                }

            }

        }

        /// <summary>
        /// 拖拽添加png
        /// </summary>
        private void lb_png_Drop(object sender, DragEventArgs e)
        {
            // Only file drops are accepted; each dropped path is filtered by extension the same
            // way as in the open dialog.
            if (!e.Data.GetDataPresent(DataFormats.FileDrop)) return;
            int num = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetLength(0);
            for (int i = 0; i < num; i++)
            {
                string fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(i).ToString();
                if (fileName.EndsWith(".png", true, null))
                {
                    AddPng(fileName);
                }
            }
        }


        /// <summary>
        /// 添加 png
        /// </summary>
        private void AddPng(String source_uri)
        {
            // Adding a path already in the list just selects its existing entry, so duplicates
            // never occur.
            if (!source_uri.EndsWith(".png", true, null)) return;

            int i = 0;
            for (; i < pngInfo.Count; i++)
            {
                if (pngInfo[i].filePath == source_uri)
                {
                    lb_png.SelectedIndex = i;
                    break;
                }
            }
            if (i >= pngInfo.Count)
            {
                PngInfo pngElement;
                try
                {
                    // An ArgumentException from loading is reported to the user and the file is
                    // skipped, leaving both lists unchanged.
                    pngElement = new PngInfo(source_uri, lb_png);
                }
                catch (ArgumentException)
                {
                    MessageBox.Show("无法读取图片：" + source_uri, "Nine-Patch Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                pngInfo.Add(pngElement);
                // Selecting the new last item raises lb_png_SelectionChanged, which sizes the view
                // and draws the strips for it.
                lb_png.SelectedIndex = lb_png.Items.Count - 1;
                // When the loaded element reports isnpTc, its strips and preview are drawn right
                // away.
                if (pngElement.isnpTc)
                {

                    for (int j = 0; j < 4; j++)
                    {
                        reDrawFlag(j);
                    }
                    showPreview();
                }

            }
        }

        #region 界面按钮相关
        private void btn_open_Click(object sender, RoutedEventArgs e)
        {
            miOpen_Click(sender, e);
        }

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            if (lb_png.Items.Count == 0) return;

            // The item is removed from both collections at the same index to keep them aligned.
            int index = lb_png.SelectedIndex;
           
            lb_png.Items.RemoveAt(index);
            pngInfo.RemoveAt(index);

            // After removal the next item moves up into the same slot; if the last one was
            // removed, its predecessor is selected.
            if (index >= lb_png.Items.Count)
            {
                lb_png.SelectedIndex = lb_png.Items.Count - 1;
            }
            else
            {
                lb_png.SelectedIndex = index;
            }

            // With no images left, the view falls back to the packaged init.png at 1x; the slider
            // handlers return early because pngInfo is now empty.
            if (lb_png.Items.Count == 0)
            {
                Uri uri = new Uri("pack://application:,,,/init.png", UriKind.Absolute);
                BitmapImage bmp = new BitmapImage(uri);

                png_slider.Value = 1;
                preview_silder.Value = 2;

                PatchArea.Width = png_processing.Width = bmp.PixelWidth;
                PatchArea.Height = png_processing.Height = bmp.PixelHeight;

                PatchArea.Children.Clear();
                rec_0.Children.Clear();
                rec_1.Children.Clear();
                rec_2.Children.Clear();
                rec_3.Children.Clear();
                png_processing.Source = bmp;

                imgPatchX.Background = imgPatchY.Background = imgPatchZ.Background = null;
                imgPatchZ.Width = imgPatchZ.Height = imgPatchX.Width = imgPatchX.Height = imgPatchY.Width = imgPatchY.Height = 0;
                lb_pngInfo.Content = "";
                lb_itemscount.Content = "0";
            }
        }



        /// <summary>
        /// 保存图片
        /// </summary>
        private void btn_save_Click(object sender, RoutedEventArgs e)
        {
            if (lb_png.SelectedIndex < 0) return;

            System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog();

            fileDialog.Filter = "9.png文件(.9.png)|*.9.png|全部文件(.*)|*.*";
            // The suggested name keeps the text before the first dot and adds ".9.png", so both
            // "icon.png" and "icon.9.png" become "icon.9.png".
            fileDialog.FileName = pngInfo[lb_png.SelectedIndex].fileName.Split(new char[] { '.' })[0] + ".9.png";

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The selected element writes its image with flags to the chosen path, passing
                // richTextBox1 along.
                pngInfo[lb_png.SelectedIndex].processnptc(richTextBox1, fileDialog.FileName);

                // 设置为绿色(已保存的标志)
                Border itemBorder = (Border)lb_png.Items.GetItemAt(lb_png.SelectedIndex);
                // List items are Border elements; a yellow-green border marks an image as saved.
                itemBorder.BorderBrush = new SolidColorBrush(Colors.YellowGreen);
            }
        }

        private void btn_refresh_Click(object sender, RoutedEventArgs e)
        {
            showPreview();
        }
        #endregion
        /// <summary>
        /// png列表切换选项的行为
        /// </summary>
        private void lb_png_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lb_png.SelectedIndex < 0) return;

            lb_itemscount.Content = lb_png.Items.Count.ToString();
            
            // Restoring the stored slider values first means the redraw below uses this image's
            // own zoom and preview scale.
            png_slider.Value = pngInfo[lb_png.SelectedIndex].pngSliderValue;
            preview_silder.Value = pngInfo[lb_png.SelectedIndex].patchScale;

           
            // The previous image's patch overlay is cleared before the four strips and their patch
            // areas are redrawn.
            PatchArea.Children.Clear();
            for (int i = 0; i < 4; i++)
            {
                reDrawFlag(i);
            }
            showPreview();


            int index = lb_png.SelectedIndex;

            lb_pngInfo.Content = pngInfo[index].fileInfo + png_slider.Value + "x";
            png_processing.Source = pngInfo[index].pngSource;

            // The view is resized after the source is swapped so the overlay matches the new
            // image's dimensions.
            PatchArea.Width = png_processing.Width = pngInfo[index].width * png_slider.Value;
            PatchArea.Height = png_processing.Height = pngInfo[index].height * png_slider.Value;
        }


        /// <summary>
        /// 批量保存图片
        /// </summary>
        private void btn_saveAll_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fileDialog = new System.Windows.Forms.FolderBrowserDialog();

            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                String name = "";
                for (int i = 0; i < lb_png.Items.Count; i++)
                {
                    // Each file is saved into the chosen folder under the text before its first
                    // dot plus ".9.png"; null is passed in place of the text box.
                    name = fileDialog.SelectedPath + "\\" + pngInfo[i].fileName.Substring(0, pngInfo[i].fileName.IndexOf('.')) + ".9.png";
                    pngInfo[i].processnptc(null, name);

                    // 设置为绿色(已保存的标志)
                    Border itemBorder = (Border)lb_png.Items.GetItemAt(i);
                    itemBorder.BorderBrush = new SolidColorBrush(Colors.YellowGreen);
                }

                // The status label is only updated once every image has been written.
                msg.Content = "全部保存完成";
            }
        }

        /// <summary>
        /// 重绘标志矩形
        /// </summary>
        private void reDrawFlag(int rec_index)
        {
            Canvas[] recCanvases = new Canvas[4];
            int pngIndex = lb_png.SelectedIndex;
            int height, width, x, y;
            // The zoom is truncated to a whole number, so marks sit on exact pixel-block
            // boundaries.
            int scale = (int)png_slider.Value;
            // Marks are 10 units thick across the strip; along the strip each covers one zoomed
            // pixel.
            int offset = 10;


            recCanvases[0] = rec_0;
            recCanvases[1] = rec_1;
            recCanvases[2] = rec_2;
            recCanvases[3] = rec_3;


            recCanvases[rec_index].Children.Clear();


            // The patch overlay is rebuilt on each strip redraw; drawPatch itself skips odd
            // strips.
            drawPatch(pngIndex, rec_index);



            // For horizontal strips x=1 and y=0 step marks to the right, for vertical strips the
            // reverse; at 3x, flag 5 on strip 2 is drawn at left 15, 3 wide and 10 high.
            if (rec_index >= 2)
            {
                x = 1;
                y = 0;
                height = offset;
                width = scale;
            }
            else
            {
                x = 0;
                y = 1;
                width = offset;
                height = scale;
            }


            // One black rectangle is added per set flag; cleared flags leave gaps in the strip.
            for (int i = 0; i < pngInfo[pngIndex].pngFlag[rec_index].Count; i++)
            {
                if (pngInfo[pngIndex].pngFlag[rec_index][i])
                {
                    Rectangle rec = new Rectangle();
                    rec.StrokeThickness = 0;
                    rec.Width = width;
                    rec.Height = height;
                    rec.Fill = new SolidColorBrush(Colors.Black);
                    Canvas.SetLeft(rec, x * i * scale);
                    Canvas.SetTop(rec, y * i * scale);

                    recCanvases[rec_index].Children.Add(rec);
                }
            }
        }

        /// <summary>
        /// 拆分patch区域
        /// </summary>
        private void drawPatch(int index, int rec_index)
        {
            // Only strips 0 and 2 lead to a recomputed patch layout; calls for strips 1 and 3
            // return at once.
            if (rec_index % 2 == 1) return;

            PngInfo pngElement = pngInfo[index];
            // GetMap refreshes map and mapFlag from the current flags before they are read.
            pngElement.GetMap();
            int scale = (int)png_slider.Value;
           

            // The bounds of the map array give the number of grid cells in each direction.
            int maxX = pngElement.map.GetUpperBound(0);
            int maxY = pngElement.map.GetUpperBound(1);

            // The overlay is wiped on every call, so it shows only the layout from the latest
            // call.
            PatchArea.Children.Clear();

            for (int i = 0; i <= maxX; i++)
            {
                for (int j = 0; j <= maxY; j++)
                {
                    // Cells flagged 'O' are left undrawn, 'Z' cells are filled orchid and every
                    // other cell pale green.
                    if (pngElement.mapFlag[i, j] != 'O')
                    {

                        Rectangle rec = new Rectangle();
                        rec.Width = pngElement.map[i, j].Width * scale;
                        rec.Height = pngElement.map[i, j].Height * scale;
                        rec.HorizontalAlignment = HorizontalAlignment.Left;
                        rec.VerticalAlignment = VerticalAlignment.Top;
                        // Each map cell's RadiusX and RadiusY are used as its pixel offset, scaled
                        // by the zoom like its size.
                        rec.Margin = new Thickness(pngElement.map[i, j].RadiusX * scale, pngElement.map[i, j].RadiusY * scale, 0, 0);

                        if (pngElement.mapFlag[i, j] == 'Z')
                        {
                            rec.Fill = new SolidColorBrush(Colors.Orchid);
                        }
                        else
                        {

                            rec.Fill = new SolidColorBrush(Colors.PaleGreen);
                        }

                        PatchArea.Children.Add(rec);
                    }
                }
            }
        }

        private void preview_silder_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The preview scale is saved on the selected image, then the preview is rebuilt at
            // that scale.
            if (pngInfo.Count <= 0) return;
            
            pngInfo[lb_png.SelectedIndex].patchScale = preview_silder.Value;
            showPreview();
        }

        /// <summary>
        /// 展示检测区域的效果
        /// </summary>
        private void showPreview()
        {
            // Preview updates stop only when the auto-refresh box is explicitly unchecked (an
            // indeterminate state still refreshes) or the list is empty; the refresh button calls
            // this too and obeys the same check.
            if ((cb_refresh.IsChecked == false && cb_refresh.IsChecked.HasValue) || lb_png.Items.Count <= 0) return;


            // DrawingPatch renders three preview images, which are then shown as the backgrounds
            // of imgPatchZ, imgPatchY and imgPatchX, each sized to its image.
            pngInfo[lb_png.SelectedIndex].DrawingPatch();

            getRectangle();


            imgPatchZ.Width = pngInfo[lb_png.SelectedIndex].drawingImageSourceZ.Width;
            imgPatchZ.Height = pngInfo[lb_png.SelectedIndex].drawingImageSourceZ.Height;
            imgPatchZ.Background = new ImageBrush(pngInfo[lb_png.SelectedIndex].drawingImageSourceZ);

            imgPatchY.Width = pngInfo[lb_png.SelectedIndex].drawingImageSourceY.Width;
            imgPatchY.Height = pngInfo[lb_png.SelectedIndex].drawingImageSourceY.Height;
            imgPatchY.Background = new ImageBrush(pngInfo[lb_png.SelectedIndex].drawingImageSourceY);

            imgPatchX.Width = pngInfo[lb_png.SelectedIndex].drawingImageSourceX.Width;
            imgPatchX.Height = pngInfo[lb_png.SelectedIndex].drawingImageSourceX.Height;
            imgPatchX.Background = new ImageBrush(pngInfo[lb_png.SelectedIndex].drawingImageSourceX);
        }

        /// <summary>
        /// 根据排布获取padding
        /// </summary>
        private void getRectangle()
        {
            int left, right, top, bottom;
            PngInfo pngElement = pngInfo[lb_png.SelectedIndex];

            // Strip 3 yields the left and right padding and strip 1 the top and bottom padding,
            // via checkDroidPadding.
            pngElement.checkDroidPadding(pngElement.pngFlag[3], out left, out right);
            pngElement.checkDroidPadding(pngElement.pngFlag[1], out top, out bottom);


            // The same padding frame is applied to the overlay rectangle on each of the three
            // previews.
            recPatchZ.Margin = new Thickness(left, top, right, bottom);
            recPatchX.Margin = new Thickness(left, top, right, bottom);
            recPatchY.Margin = new Thickness(left, top, right, bottom);
        }

        #region 快捷方式
        /// <summary>
        /// 按键事件
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // The bracket keys grow or shrink the brush by one pixel; the slider's own range
            // limits the result.
            if (e.Key == Key.OemCloseBrackets)
            {
                brush_size.Value += 1;

            }
            else if (e.Key == Key.OemOpenBrackets)
            {
                brush_size.Value -= 1;
            }
            else if (e.Key == Key.LeftShift)
            {
                // Shift is tracked here and in Window_KeyUp instead of being read from the mouse
                // events.
                Shift = true;
            }
            else if (e.SystemKey == Key.LeftCtrl || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.C))
            {
                if (lb_png.Items.Count <= 0) return;

                // Copying records only the source's list index; nothing is taken from its flags
                // yet.
                msg.Content = pngInfo[lb_png.SelectedIndex].fileName + "的图片信息已复制到粘贴板";
                copySource = lb_png.SelectedIndex;

            }
            else if (e.SystemKey == Key.LeftCtrl || (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V))
            {
                if (lb_png.Items.Count <= 0 || copySource < 0 || copySource >= pngInfo.Count) return;

                copyTarget = lb_png.SelectedIndex;
                msg.Content = pngInfo[lb_png.SelectedIndex].fileName + "的图片信息已被覆盖";

                for (int i = 0; i < 4; i++)
                {
                    // Flags are copied strip by strip up to the shorter of the two lengths, so
                    // images of different sizes share only their common leading pixels.
                    for (int j = 0; j < pngInfo[copySource].pngFlag[i].Count && j < pngInfo[copyTarget].pngFlag[i].Count; j++)
                    {
                        pngInfo[copyTarget].pngFlag[i][j] = pngInfo[copySource].pngFlag[i][j];
                    }

                    reDrawFlag(i);
                }

                showPreview();
            }
        }

        private void tb_brushSize_KeyDown(object sender, KeyEventArgs e)
        {
            String input = tb_brushSize.Text.Trim();
            int brushSize = -1;

            if (e.Key == Key.Return)
            {
                // A trailing "px" in any case is dropped first, so "12px" and "12 PX" both parse
                // as 12.
                if (input.EndsWith("px", true, null))
                {
                    input = input.Substring(0, input.Length - 2);
                }
                // A failed parse leaves 0, which the check below rejects together with negative
                // values.
                int.TryParse(input, out brushSize);
                if (brushSize <= 0)
                {
                    MessageBox.Show("无效数字项，要求必须是 1像素 到 1000像素 之间的整数", "Nine-Patch Editor", MessageBoxButton.OK, MessageBoxImage.Error);
                    tb_brushSize.Text = brush_size.Value.ToString() + " px";
                    tb_brushSize.SelectAll();
                    return;
                }

                // Values above 1000 are clamped by the slider, and the box is then rewritten from
                // the value the slider holds.
                brush_size.Value = brushSize;
                tb_brushSize.Text = brush_size.Value.ToString() + " px";
                // Focus moves away from the box so the bracket and Shift shortcuts reach the
                // window again.
                scrollViewer.Focus();
            }
        }

        /// <summary>
        /// 按键事件
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftShift)
            {
                // Releasing left Shift returns the left button to painting.
                Shift = false;
            }
        }
        #endregion

        #region 菜单列表
        private void mi_about_Click(object sender, RoutedEventArgs e)
        {
            Dialog dialog = new Dialog();
            dialog.Show();
        }

        private void mi_help_Click(object sender, RoutedEventArgs e)
        {
            HelpDialog dialog = new HelpDialog();
            dialog.Show();
        }
        #endregion

        /// <summary>
        /// 显示patch区域标志
        /// </summary>
        private void cb_showContent_Checked(object sender, RoutedEventArgs e)
        {
            // These only toggle visibility of the preview padding frames; the frames are placed by
            // getRectangle.
            recPatchX.Visibility = recPatchY.Visibility = recPatchZ.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 不显示patch区域标志
        /// </summary>
        private void cb_showContent_Unchecked(object sender, RoutedEventArgs e)
        {
            recPatchX.Visibility = recPatchY.Visibility = recPatchZ.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示原始图上的patch区域标志
        /// </summary>
        private void cb_showPatches_Click(object sender, RoutedEventArgs e)
        {
            // The patch overlay is recomputed before its visibility is set, so it is current when
            // shown.
            if (lb_png.Items.Count <= 0) return;

            for (int i = 0; i < 4; i++)
            {
                drawPatch(lb_png.SelectedIndex, i);
            }

            // Only an explicit unchecked state hides the overlay; checked or indeterminate shows
            // it.
            if (cb_showPatches.IsChecked == false && cb_showPatches.IsChecked.HasValue)
            {
                PatchArea.Visibility = Visibility.Collapsed;
                return;
            }
            else
            {
                PatchArea.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// 刷子变化事件
        /// </summary>
        private void brush_size_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text box is updated even with no image loaded so it always shows the slider
            // value.
            tb_brushSize.Text = brush_size.Value.ToString() + " px";
            if (pngInfo.Count == 0) return;

            // The cursors are resized to brush size times zoom, matching png_slider_ValueChanged.
            recBrush_0.Height = recBrush_1.Height = brush_size.Value * png_slider.Value;
            recBrush_2.Width = recBrush_3.Width = brush_size.Value * png_slider.Value;

        }

        private void mi_exit_Click(object sender, RoutedEventArgs e)
        {
            // Closing this window hands shutdown to the application's usual close handling.
            Close();
        }

    }
}
