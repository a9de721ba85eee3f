/*
 * Renders diagnostic pictures with GDI+: a percentage ring chart, a left-to-right flow diagram
 * that links the given rules to a chain of related syndromes and their symptoms, and a helper that
 * turns any bitmap into a Base64 PNG string. LogicFlow first walks the syndrome hierarchy from the
 * named syndrome, collecting related syndromes and recording typed links between them in a
 * hashtable. It then sizes the canvas from the node counts and builds a list of Flownode objects,
 * indexed by name so that connecting lines can find their endpoints. Finally it draws every node
 * in list order. An exception inside LogicFlow produces a small error bitmap instead of
 * propagating, and callers own the bitmaps returned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;



namespace DRAROVO.AI.RuleEngine
{
    public static class ShapeImage
    {
        //图像转换成base64编码
        public static string ImageToBase64(Bitmap bmp)
        {

            // The bitmap is encoded as PNG into memory and the whole stream is copied into one
            // byte array. Any failure, for example a null bitmap, is rethrown as a plain Exception
            // with a fixed message, and the original exception is not attached.
            string base64 = "";
            try
            {
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                byte[] arr = new byte[ms.Length];
                // Save leaves the stream positioned at its end, so without rewinding, Read would
                // copy zero bytes and the array would stay all zeros.
                ms.Position = 0;
                ms.Read(arr, 0, (int)ms.Length);
                ms.Close();
                base64 = Convert.ToBase64String(arr);
            }
            catch (Exception)
            {
                throw new Exception("Something wrong during convert!");
            }
            return base64;
        }

        #region 比值函数统计图

        /// <summary>
        /// 生成比值函数统计图
        /// </summary> 
        /// <param name="digit">比值</param>
        /// <param name="color">自定义颜色</param>
        /// <param name="size">图像大小</param>
        public static Bitmap PercentPie(int digit, Color color, int size)
        {
            // Clamps to 1..99 so the sector is never empty and never a full circle, e.g. 0 becomes
            // 1 and 150 becomes 99.
            if (digit < 1)
                digit = 1;
            if (digit > 99)
                digit = 99;

            // Shapes use size-1 so that their outlines stay inside the bitmap's last pixel row and
            // column.
            Bitmap objBitmap = new Bitmap(size, size);
            Graphics objGraphics = Graphics.FromImage(objBitmap);
            objGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            objGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            // The sector below starts at -90 degrees (the top) and sweeps clockwise by
            // digit*360/100 in integer math, e.g. 25 gives 90 degrees and 33 gives 118.
            objGraphics.CompositingQuality = CompositingQuality.HighQuality;
            //填充扇形背景
            objGraphics.FillPie(new System.Drawing.SolidBrush(color), new Rectangle(0, 0, size - 1, size - 1), -90f, digit * 360 / 100);
            //绘制圆形边框
            objGraphics.DrawEllipse(new System.Drawing.Pen(color), new Rectangle(0, 0, size - 1, size - 1));

            //绘画中间背景色
            int w1 = size / 2;
            // A white disc of half the diameter is centred over the pie, turning it into a ring,
            // e.g. size 100 gives w1 50 at (25,25).
            Point pos1 = new Point(size / 2 - w1 / 2, size / 2 - w1 / 2);
            objGraphics.FillEllipse(new System.Drawing.SolidBrush(System.Drawing.Color.White), new Rectangle(pos1.X, pos1.Y, w1, w1));
            objGraphics.DrawEllipse(new System.Drawing.Pen(color), new Rectangle(pos1.X, pos1.Y, w1, w1));

            Font textFont = new Font("宋体", 12F);
            SolidBrush objBrush = new SolidBrush(Color.Black);
            // The label is measured first so it can be centred exactly in the white hole.
            SizeF digitSize = objGraphics.MeasureString(digit + "%", textFont);
            objGraphics.DrawString(digit + "%", textFont, objBrush, size / 2 - digitSize.Width / 2, size / 2 - digitSize.Height / 2);
            textFont.Dispose();
            objBrush.Dispose();
            objGraphics.Dispose();

            return objBitmap;
        }
        #endregion

        #region 关系技术
        
        /// <summary>
        /// 逻辑流图
        /// </summary>
        public static Bitmap LogicFlow(List<RuleInfo> rules,List<PointInfo> result, string name)
        {
            try
            {
                // wAdd is the outer margin, and the two rectangles give only the sizes of symptom
                // and syndrome boxes. wDis is the column pitch: 150 + 20*5 = 250.
                int wAdd = 20;
                int width = XBase.PageSize;
                int height = XBase.PageSize;
                // One Random drives both the watermark positions and the occasional hiding of
                // unlinked symptom text, so each call can draw differently.
                Random r = new Random();
                Rectangle nodeSymptom = new Rectangle(0, 0, 80, 60);
                Rectangle nodeSyndrome = new Rectangle(0, 0, 150, 80);
                int wDis = nodeSyndrome.Width + wAdd * 5;
                int hAdd = 10;
                // If the name is not found, st is null, the walk is skipped, and only the rule
                // column is drawn.
                SyndromeInfo st = XSyndrome.Find(name);
                List<SyndromeInfo> syn = new List<SyndromeInfo>();
                // Keys are "child:other" names. The value 1 marks a RootId parent, 2 an entry of
                // the Root list, and 3 an ancestor of such an entry. Later code only tests whether
                // a key is present.
                Hashtable links = new Hashtable();
                // Climbs the RootId chain until no parent is found, adding each syndrome once by
                // name and following its semicolon-separated Root list.
                while (st != null)
                {
                    if (!syn.Exists(p => p.Name == st.Name))
                    {
                        syn.Add(st);
                    }
                    SyndromeInfo parent = XSyndrome.FindById(st.RootId);
                    if (parent != null)
                    {
                        string key = st.Name + ":" + parent.Name;
                        if (links[key] == null)
                        {
                            links.Add(key, 1);
                        }
                    }
                    if (st.Root.Length > 0)
                    {
                        // The separator is the full-width semicolon, so ASCII semicolons do not
                        // split entries.
                        string[] roots = st.Root.Split(new char[] { '；' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (string b in roots)
                        {
                            SyndromeInfo bf = XSyndrome.Find(b);
                            if (bf == null) continue;
                            // A Root entry that is already collected is skipped entirely. A new
                            // one is added, then its own RootId chain is climbed, linking each new
                            // ancestor to the entry itself rather than to its direct child.
                            if (!syn.Exists(p => p.Name == bf.Name))
                            {
                                syn.Add(bf);
                                string key = st.Name + ":" + bf.Name;

                                if (links[key] == null) links.Add(key, 2);
                                SyndromeInfo bfp = bf;
                                while (bfp.RootId.Length > 0)
                                {
                                    bfp = XSyndrome.FindById(bfp.RootId);
                                    if (bfp == null) break;
                                    // Ancestors already collected add no link, but the climb
                                    // continues past them.
                                    if (!syn.Exists(p => p.Name == bfp.Name))
                                    {
                                        syn.Add(bfp);
                                        string skey = bf.Name + ":" + bfp.Name;
                                        if (links[skey] == null) links.Add(skey, 3);
                                    }
                                }
                            }

                        }
                    }
                    st = parent;
                }
                // Descending IdFloat decides the column order: the largest id is drawn in the
                // first syndrome column, right of the rules.
                syn.Sort(delegate (SyndromeInfo a, SyndromeInfo b)//按ID大小排序
                {
                    return Comparer<double>.Default.Compare(b.IdFloat, a.IdFloat);
                });
                // This pre-pass mirrors the layout below, only to size the canvas. x begins at the
                // rule column centre, 250/2 + 20 = 145.
                int x = wDis / 2 + wAdd;
                // Height of the rule column, e.g. 4 rules give 4*70-10 = 270.
                int hx = rules.Count * (nodeSymptom.Height + hAdd) - hAdd;

                foreach (SyndromeInfo s1 in syn)
                {
                    x += wDis;
                    // A syndrome column stacks its symptoms plus its own box, and an odd count is
                    // padded by one slot to match the even split used in layout, e.g. 3 symptoms
                    // give 210+80+70 = 360.
                    int yb = s1.Symptoms.Count * (nodeSymptom.Height + hAdd) + nodeSyndrome.Height;
                    if (s1.Symptoms.Count % 2 == 1)
                        yb += nodeSymptom.Height + hAdd;
                    if (yb > hx)
                        hx = yb;

                }
                // The width reaches half a column past the last centre plus margins, and is never
                // below XBase.PageSize.
                width = x + wDis / 2 + wAdd * 2;
                if (width < XBase.PageSize)
                    width = XBase.PageSize;
                //-----------高度
                height = hx + wAdd * 2 + 160;
                // yy is the shared vertical centre line of all columns, e.g. hx 360 gives height
                // 560 and yy = 20+280+40 = 340.
                int yy = wAdd + height / 2 + 40;
                Bitmap img = new Bitmap(width, height);
                Graphics graphics = Graphics.FromImage(img);
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.CompositingQuality = CompositingQuality.HighQuality;

                graphics.Clear(Color.White);
                int marks = 0;
                // A faint watermark of syndrome names from XSyndrome.Items is scattered at random,
                // and the loop stops after 201 names because marks is tested after incrementing.
                foreach (SyndromeInfo s1 in XSyndrome.Items)
                {
                    int xx = r.Next(width - 130) + wAdd;
                    int yyz = r.Next(height - 120) + wAdd + 60;

                    graphics.DrawString("中医之星." + s1.Name, new Font("宋体", 15F), new System.Drawing.SolidBrush(Color.FromArgb(240, 240, 241)), xx, yyz);
                    marks++;
                    if (marks > 200)
                    {
                        break;
                    }
                }
                // White strips over the right and bottom margins hide watermark text that ran past
                // the edges.
                graphics.FillRectangle(new SolidBrush(Color.White), width - wAdd, 0, wAdd, height);
                graphics.FillRectangle(new SolidBrush(Color.White), 0, height - wAdd, width, wAdd);
                // The title is centred at y 20, the rule line at y 70, and the requested name at y
                // 80.
                Font fnt = new Font("仿宋", 31F);
                SizeF size = graphics.MeasureString("中医之星©证候推演图", fnt);
                graphics.DrawString("中医之星©证候推演图", fnt, new System.Drawing.SolidBrush(Color.DarkBlue), width / 2 - size.Width / 2, 20);


                Font fnt1 = new Font("仿宋", 12F);
                SizeF size1 = graphics.MeasureString(name, fnt1);
                graphics.DrawString(name, fnt1, new System.Drawing.SolidBrush(Color.DarkBlue), width / 2 - size1.Width / 2, 80);

                graphics.DrawLine(new Pen(Color.DarkBlue, 3), wAdd, 70, width - wAdd, 70);
                // list fixes the drawing order, and hashNode finds nodes by name. Rule nodes use
                // the bare Ability, syndrome boxes "#name#", symptoms "syndrome.symptom", and
                // links "$...$". Hashtable.Add throws on a duplicate key, for example two rules
                // with the same Ability, which lands in the error image.
                List<Flownode> list = new List<Flownode>();

                Hashtable hashNode = new Hashtable();
                // Rule nodes get level 1 and each syndrome raises it twice, so Level > 1 later
                // means a syndrome's symptom.
                int level = 1;
                //节点布局
                int xnode = wDis / 2 + wAdd;
                int nodeh = rules.Count * (nodeSymptom.Height + hAdd) - hAdd;
                // Centres the rule column on yy; nodey is the centre of the first box.
                int nodey = yy - nodeh / 2 + nodeSymptom.Height / 2;

                foreach (RuleInfo r1 in rules)
                {
                    Flownode fsz = new Flownode();
                    fsz.Level = level;
                    fsz.Type = NodeStyle.Symptom;
                    fsz.Location = new Rectangle(xnode - nodeSymptom.Width / 2, nodey - nodeSymptom.Height / 2, nodeSymptom.Width, nodeSymptom.Height);
                    fsz.Name = r1.Ability;
                    fsz.Purename = r1.Ability;
                    fsz.BrushColor = Color.OrangeRed;
                    fsz.Background = Color.LightGoldenrodYellow;
                    list.Add(fsz);
                    hashNode.Add(r1.Ability, fsz);
                    nodey += nodeSymptom.Height + hAdd;
                }
                string zm = "";
                foreach (SyndromeInfo st1 in syn)//节点
                {
                    st = st1;
                    level++;
                    xnode += wDis;
                    nodey = yy;
                    Flownode fsz = new Flownode();
                    fsz.Type = NodeStyle.Disease;
                    fsz.Location = new Rectangle(xnode - nodeSyndrome.Width / 2, nodey - nodeSyndrome.Height / 2, nodeSyndrome.Width, nodeSyndrome.Height);

                    // The requested syndrome is filled in strong orange with white text, and the
                    // others in pale orange with black text.
                    fsz.Background = (name == st.Name ? Color.FromArgb(255, 108, 1) : Color.FromArgb(255, 208, 164));
                    fsz.BrushColor = (name == st.Name) ? Color.White : Color.Black;
                    fsz.Name = "#" + st.Name + "#";
                    fsz.Purename = st.Name;
                    list.Add(fsz);
                    hashNode.Add(fsz.Name, fsz);


                    Flownode fg = new Flownode();
                    fg.Type = NodeStyle.Arrow;
                    fg.Name = "@" + zm + " - " + st.Name + "@";
                    fg.Purename = st.Name;
                    // The arrow spans from the previous column, assuming a syndrome-width box
                    // there, to this box's left edge, with 10 pixels of clearance at each end.
                    fg.From = new Point(xnode - wDis + nodeSyndrome.Width / 2 + 10, nodey);
                    fg.To = new Point(xnode - nodeSyndrome.Width / 2 - 10, nodey);
                    fg.BrushColor = Color.OrangeRed;
                    fg.Background = Color.White;
                    list.Add(fg);
                    hashNode.Add(fg.Name, fg);


                    // Symptoms are split into halves above and below the syndrome box. For 3: w1 =
                    // 4, hh1 = 360, the first two sit above, then after s == 1 nodey skips 90 over
                    // the box and the third sits below.
                    int w1 = (st1.Symptoms.Count % 2 == 0) ? st1.Symptoms.Count : st1.Symptoms.Count + 1;
                    int hh1 = w1 * (nodeSymptom.Height + hAdd) + nodeSyndrome.Height;
                    nodey = yy - hh1 / 2 + nodeSymptom.Height / 2;
                    for (int s = 0; s < st.Symptoms.Count; s++)
                    {
                        //放其它节点
                        Flownode fsz1 = new Flownode();
                        fsz1.Level = level;
                        fsz1.Type = NodeStyle.Symptom;
                        fsz1.Location = new Rectangle(xnode - nodeSymptom.Width / 2, nodey - nodeSymptom.Height / 2, nodeSymptom.Width, nodeSymptom.Height);
                        fsz1.Name = st.Name + "." + st.Symptoms[s].Name;
                        fsz1.Purename = st.Symptoms[s].Name;
                        fsz1.Background = Color.White;
                        fsz1.BrushColor = Color.DarkBlue;
                        list.Add(fsz1);
                        hashNode.Add(fsz1.Name, fsz1);
                        nodey += nodeSymptom.Height + hAdd;
                        if (s == w1 / 2 - 1)
                            nodey += nodeSyndrome.Height + hAdd;
                    }
                    level++;
                }
                // A blue-violet line joins a rule node to a syndrome's symptom only when the
                // rule's Ability equals that symptom's name; the symptom weight becomes the line
                // width.
                foreach (SyndromeInfo st1 in syn)//连接线
                {
                    foreach (DetailInfo syt in st1.Symptoms)//src
                    {
                        Flownode v1 = (Flownode)hashNode[st1.Name + "." + syt.Name];
                        if (v1 == null) continue;
                        Flownode v2 = (Flownode)hashNode[syt.Name];
                        if (v2 == null) continue;
                        v1.Links += 1;
                        v2.Links += 1;


                        Flownode f1 = new Flownode();
                        f1.Type = NodeStyle.Link;
                        f1.Background = Color.White;
                        f1.BrushColor = Color.BlueViolet;
                        f1.BoardWidth = (float)syt.Weight;
                        f1.Name = "$" + st1.Name + "." + syt.Name + " - " + syt.Name + "$";
                        f1.Purename = st1.Name;
                        f1.From = new Point(v2.Location.Left + v2.Location.Width, v2.Location.Top + v2.Location.Height / 2);
                        f1.To = new Point(v1.Location.Left, v1.Location.Top + v1.Location.Height / 2);
                        list.Add(f1);
                        hashNode.Add(f1.Name, f1);
                    }
                }
                // Gray lines join same-named symptoms of two syndromes only when the key
                // "earlier:later" in sorted order exists, so a link recorded in the other
                // direction draws nothing.
                for (int i = 0; i < syn.Count - 1; i++)
                {
                    for (int j = i + 1; j < syn.Count; j++)
                    {
                        if (links[syn[i].Name + ":" + syn[j].Name] == null)
                            continue;
                        foreach (DetailInfo syt in syn[i].Symptoms)//src
                        {
                            Flownode v1 = (Flownode)hashNode[syn[i].Name + "." + syt.Name];
                            if (v1 == null) continue;
                            Flownode v2 = (Flownode)hashNode[syn[j].Name + "." + syt.Name];
                            if (v2 == null) continue;
                            v2.Links += 1;
                            v1.Links += 1;
                            Flownode f1 = new Flownode();
                            f1.Type = NodeStyle.Link;
                            f1.Background = Color.White;
                            f1.BrushColor = Color.LightGray;
                            f1.BoardWidth = (float)syt.Weight;
                            f1.Name = "$" + v1.Name + " - " + v2.Name + "$";
                            f1.Purename = syn[i].Name;
                            f1.From = new Point(v1.Location.Left + v1.Location.Width, v1.Location.Top + v1.Location.Height / 2);
                            f1.To = new Point(v2.Location.Left, v2.Location.Top + v2.Location.Height / 2);
                            list.Add(f1);
                            hashNode.Add(f1.Name, f1);
                        }
                    }
                }

                // Last pass: symptoms with any line get a border width of 3. Unlinked syndrome
                // symptoms get a white BrushColor when r.Next(10) returns 8 or 9, about one time
                // in five.
                foreach (Flownode f in list)
                {
                    if (f.Type == NodeStyle.Symptom)
                    {
                        if (f.Links > 0)
                            f.BoardWidth = 3;
                        else
                        {
                            if (r.Next(10) >= 8 && f.Level > 1)
                            {
                                f.BrushColor = Color.White;
                            }
                        }
                    }
                    f.Draw(graphics);
                }
                // A light gray frame is drawn around the whole image.
                graphics.DrawRectangle(new Pen(Color.LightGray), 0, 0, width - 1, height - 1);
                fnt.Dispose();
                fnt1.Dispose();
                graphics.Dispose();
                return img;
            }
            catch (Exception ex)
            {
                // The fallback image lists the error message, the requested name, and the
                // comma-joined rule names on fixed rows, with a request to send the picture on.
                Bitmap img = new Bitmap(XBase.PageSize, 200);
                Graphics graphics = Graphics.FromImage(img);
                Font fnt = new Font("宋体", 12F);
                SolidBrush brush = new SolidBrush(Color.Black);
                graphics.DrawString("错误：" + ex.Message, fnt, brush, 0F, 20F);
                graphics.DrawString(name, fnt, brush, 0F, 60F);
                StringBuilder sb = new StringBuilder();
                foreach (RuleInfo r1 in rules)
                    sb.Append(r1.Name + ",");
                graphics.DrawString(sb.ToString(), fnt, brush, 0F, 100F);
                graphics.DrawString("请将该图发给联高软件，谢谢！", fnt, brush, 0F, 140F);
                fnt.Dispose();
                brush.Dispose();
                graphics.Dispose();
                return img;
            }
        }
        #endregion
    }

}
