/*
 * Drives a running drafting application over COM to build drawings: a constructor reads the
 * CurrentCAD setting, connects to the matching release, opens a template or adds a blank document
 * as obj_Doc, and loads linetypes and two shared layers. Drawing, table, selection and transform
 * methods all work on obj_Doc, mostly through plain object handles that callers keep and pass back
 * into later calls. A block library is opened into DbxDoc by GetBlocksFromDwg, and InsertBlock
 * copies a named definition from it into obj_Doc before placing a reference. AddNewDoc rebuilds a
 * block called allBlocks with one reference at the origin, and the *ToBlock methods draw into that
 * definition. Save, SaveAs and SaveAsAndNewDoc write the result, the last one reopening the
 * template for the next drawing.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Drawing;
using System.Configuration;

namespace VALVAFEN.CAD
{
    /// <summary>
    /// Holds one connection to the drafting application and a current document, obj_Doc, that the
    /// drawing methods target; callers construct it first and load a block library before inserting
    /// blocks. Dispose only disposes the connector, while closing documents and quitting are the
    /// separate Close and Quit calls.
    /// </summary>
    public class AutoCadHelper : IDisposable
    {
        /// <summary>
        /// ProgID for the side-by-side database document created by GetBlocksFromDwg and
        /// AddBlocksFromDwg; both constructors overwrite it in the same branch as applicationProgId, so
        /// the two name the same numbered release.
        /// </summary>
        private String proId = "ObjectDBX.AxDbDocument.19";
        private String applicationProgId = "AutoCAD.Application.19";
        /// <summary>
        /// Path of the template drawing given to the first constructor; when set, SaveAsAndNewDoc
        /// reopens this file after each save, and when null SaveAsAndNewDoc only saves.
        /// </summary>
        private String tempFile = null;
        /// <summary>
        /// Document that SetTempDoc makes current; while it is null, SetTempDoc leaves obj_Doc
        /// unchanged and returns false.
        /// </summary>
        private AcadDocument tempDoc = null;
        /// <summary>
        /// Definition of the block named allBlocks, rebuilt by AddNewDoc; the *ToBlock methods draw
        /// into it and throw NullReferenceException until AddNewDoc has run, except
        /// InsertBlockToBlock, which returns null instead.
        /// </summary>
        private AcadBlock tempBlock = null;

        public string GetProId
        {
            get { return proId; }
        }

        /// <summary>当前加载的图块的数据实例
        /// 之所以使用这个变量来加载图块，是因为系统效率大大提高了许多
        /// </summary>
        public AxDbDocument DbxDoc { get; set; }


        /// <summary>新的文件名
        /// 
        /// </summary>
        public string docName { get; set; }


        /// <summary>
        /// Model space captured at the end of setup (first constructor or LoadLine); the drawing
        /// methods read obj_Doc.ModelSpace afresh each time, so they follow obj_Doc when
        /// SaveAsAndNewDoc or SetTempDoc swaps it.
        /// </summary>
        private object obj_ModelSpace;
        /// <summary>
        /// Connector that owns the application instance; Quit, SetFormSize, SetFormLocation and
        /// Dispose go through it rather than through obj_Acad.
        /// </summary>
        private AutoCADConnector cad;
        /// <summary>
        /// Document that every drawing, table, selection and save method targets; SaveAsAndNewDoc
        /// and SetTempDoc replace it, Open does not.
        /// </summary>
        public AcadDocument obj_Doc { get; set; }
        public AcadApplication obj_Acad { get; set; }
        /// <summary>
        /// Reports false and ignores writes when no application object was obtained, so it can be
        /// read after a failed construction without a null check.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (null != obj_Acad)
                    return obj_Acad.Visible;
                else
                    return false;
            }
            set
            {
                if (null != obj_Acad)
                    obj_Acad.Visible = value;
            }
        }
        public object obj_MText;
        /// <summary>
        /// Closes only the current document, passing Missing for both optional arguments. If that
        /// call throws, it falls back to CloseAllInstance, which reaches every acad process on the
        /// machine, not only the one this helper started.
        /// </summary>
        public void Close()
        {
            try
            {
                if (obj_Doc != null)
                    obj_Doc.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
            catch
            {
                CloseAllInstance();
            }
        }
        /// <summary>
        /// Closes all open documents, then quits through the connector; the connector is used even
        /// when obj_Acad is null, so Quit on a helper whose connector was never created throws
        /// NullReferenceException.
        /// </summary>
        public void Quit()
        {
            if (obj_Acad != null)
                obj_Acad.Documents.Close();

            cad.Application.Quit();
        }

        /// <summary>
        /// Sends a close request to the main window of each process named acad; CloseMainWindow
        /// only asks, so a process showing a prompt or lacking a main window keeps running, and
        /// nothing here waits for the processes to exit.
        /// </summary>
        public void CloseAllInstance()
        {

            Process[] processes = Process.GetProcessesByName("acad");
            foreach (Process process in processes)
            {
                process.CloseMainWindow();
            }
        }

        /// <summary>
        /// Static, so shared by every instance: each constructor and each LoadLine call overwrites
        /// them with layers of its own document, and the hidden-line methods of any helper then use
        /// the layers of whichever document set them last.
        /// </summary>
        public static AcadLayer TerminalsLayer;
        public static AcadLayer SwitchLayer;

        /// <summary>
        /// doc only sets docName, the file name Save uses later; tempFilePath, when given, is
        /// opened as the starting drawing instead of a blank one and kept in tempFile for
        /// SaveAsAndNewDoc.
        /// </summary>
        public AutoCadHelper(String doc, string tempFilePath = null)
        {
            int count = 0;

            try
            {
                // The release defaults to CAD2014, and a non-empty CurrentCAD app setting replaces
                // it; a missing or empty setting keeps the default.
                String curCAD = CADType.CAD2014.ToString();
                //配置文件中获取当前的cad版本号
                if (System.Configuration.ConfigurationSettings.AppSettings["CurrentCAD"] != null)
                {
                    String currentCAD = System.Configuration.ConfigurationSettings.AppSettings["CurrentCAD"];

                    if (currentCAD != String.Empty)
                    {
                        curCAD = currentCAD;
                    }
                }

                try
                {
                    // Only the exact text CAD2014 selects the .19 ProgIDs; any other configured
                    // value, such as a misspelling, selects the .18 ones.
                    if (curCAD == CADType.CAD2014.ToString())
                    {
                        proId = "ObjectDBX.AxDbDocument.19";
                        applicationProgId = "AutoCAD.Application.19";
                    }
                    else
                    {
                        proId = "ObjectDBX.AxDbDocument.18";
                        applicationProgId = "AutoCAD.Application.18";
                    }
                    cad = new AutoCADConnector(applicationProgId);
                    obj_Acad = cad.Application;
                    // A null application means the connector reached no application of that
                    // ProgID; the exception thrown here lands in the catch below, which does not
                    // rethrow it.
                    if (obj_Acad == null)
                    {
                        throw new Exception("AutoCAD版本不一致!");
                    }
                    Thread.Sleep(10000);
                    count = cad.Application.Documents.Count;
                }
                catch (Exception ex)
                {
                    // A failure while connecting or on the first Documents call does not stop
                    // setup: a missing connector is created again and given five seconds,
                    // otherwise the code just waits five seconds, and then it goes on to open or
                    // add the document.
                    if (cad == null)
                    {
                        cad = new AutoCADConnector(applicationProgId);
                        Thread.Sleep(5000);
                        obj_Acad = cad.Application;
                    }
                    else
                        Thread.Sleep(5000);
                }

                // With a template path the drawing starts as that file; otherwise a blank document
                // is added with Missing as the template argument.
                if (tempFilePath != null)
                {
                    obj_Doc = obj_Acad.Documents.Open(tempFilePath);
                    tempFile = tempFilePath;
                }
                else
                {
                    obj_Doc = obj_Acad.Documents.Add(System.Reflection.Missing.Value);
                }

                docName = doc;

                try
                {
                    // All three loads share one try, so the first failure (for instance a linetype
                    // the template already holds) skips the remaining loads and is ignored.
                    obj_Doc.Linetypes.Load("HIDDEN", "acad.lin");
                    obj_Doc.Linetypes.Load("CENTER", "acad.lin");
                    obj_Doc.Linetypes.Load("EB_DASH", "acad.lin");
                }
                catch
                {

                }

                // Creates the working layer and makes it current so that new entities land on it,
                // then the red terminals layer drawn in HIDDEN; the hidden-line methods switch to
                // TerminalsLayer for one entity and back to SwitchLayer.
                SwitchLayer = obj_Doc.Layers.Add("Switch110Layer");
                SwitchLayer.color = AcColor.acWhite;
                obj_Doc.ActiveLayer = SwitchLayer;

                TerminalsLayer = obj_Doc.Layers.Add("TerminalsLayer");
                TerminalsLayer.color = AcColor.acRed;
                TerminalsLayer.Linetype = "HIDDEN";

                obj_ModelSpace = obj_Doc.ModelSpace;

            }
            catch (COMException ex)
            {

            }
            catch (Exception ex)
            {


                // Non-COM failures reach the caller here, but COM failures during setup were
                // caught just above and dropped, so a helper built after one may have a null
                // obj_Doc, no layers or no obj_ModelSpace.
                throw ex;
            }
        }

        /// <summary>
        /// Starts or attaches to the application and adds a blank document, but loads no linetypes
        /// and creates no layers; LoadLine has to run before anything uses SwitchLayer,
        /// TerminalsLayer or the hidden-line methods. docName stays null, so Save would write a
        /// file named just .dwg.
        /// </summary>
        public AutoCadHelper()
        {
            int count = 0;
            String curCAD = CADType.CAD2014.ToString();
            //配置文件中获取当前的cad版本号
            if (System.Configuration.ConfigurationSettings.AppSettings["CurrentCAD"] != null)
            {
                String currentCAD = System.Configuration.ConfigurationSettings.AppSettings["CurrentCAD"];

                if (currentCAD != String.Empty)
                {
                    curCAD = currentCAD;
                }
            }

            try
            {
                if (curCAD == CADType.CAD2014.ToString())
                {
                    proId = "ObjectDBX.AxDbDocument.19";
                    applicationProgId = "AutoCAD.Application.19";
                }
                else
                {
                    proId = "ObjectDBX.AxDbDocument.18";
                    applicationProgId = "AutoCAD.Application.18";
                }
                // Every failure from here on is rethrown by the catch below, so no helper comes
                // out with obj_Acad or obj_Doc null.
                cad = new AutoCADConnector(applicationProgId);

                obj_Acad = cad.Application;
                obj_Doc = obj_Acad.Documents.Add(System.Reflection.Missing.Value);  //这一步非常慢
                if (obj_Acad == null)
                {
                    throw new Exception("AutoCAD版本不一致!");
                }
                Thread.Sleep(10000);
                count = cad.Application.Documents.Count;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>线条
        /// 
        /// </summary>
        public void LoadLine()
        {
            // Applies to the current obj_Doc the same linetype and layer setup as the first
            // constructor, after setting the active text style's font by typeface name, neither
            // bold nor italic.
            obj_Doc.ActiveTextStyle.SetFont("宋体", false, false, 1, 0);
            //添加线型Lin

            try
            {
                obj_Doc.Linetypes.Load("HIDDEN", "acad.lin");
                obj_Doc.Linetypes.Load("CENTER", "acad.lin");
                obj_Doc.Linetypes.Load("EB_DASH", "acad.lin");
            }
            catch
            {

            }

            #region 添加线
            // Reassigns the static layer fields to layers of this document; setting ActiveLayer
            // makes entities drawn afterwards fall on Switch110Layer.
            SwitchLayer = obj_Doc.Layers.Add("Switch110Layer");
            SwitchLayer.color = AcColor.acWhite;
            obj_Doc.ActiveLayer = SwitchLayer;

            TerminalsLayer = obj_Doc.Layers.Add("TerminalsLayer");
            TerminalsLayer.color = AcColor.acRed;
            TerminalsLayer.Linetype = "HIDDEN";
            #endregion
            obj_ModelSpace = obj_Doc.ModelSpace;
        }
        /// <summary>
        /// 删除模型空间里的所有元素（点、直线、圆弧、文字等等）
        /// </summary>
        /// <param name="ModelSpace"></param>
        private void DeleteAll(AcadModelSpace ModelSpace)
        {
            // Walks from the last index down to 0 so each Delete removes an item the loop has
            // already passed; counting upward would shift later items into slots already visited
            // and skip them.
            if (ModelSpace.Count > 0)
            {
                for (int i = ModelSpace.Count - 1; i >= 0; i--)
                {
                    ModelSpace.Item(i).Delete();
                }
            }
        }
        public void Save(String path)
        {
            String name = String.Empty;
            // The last character decides whether a separator is added: "C:\out" gives "C:\out\" +
            // docName + ".dwg", while "C:\out\" is used as is. An empty path makes Substring throw
            // before anything is created; a missing directory is created first.
            String lastChar = path.Substring(path.Length - 1, 1);
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            if (lastChar != @"\")
            {
                name = path + "\\" + docName + ".dwg";
            }
            else
                name = path + docName + ".dwg";
            obj_Doc.SaveAs(name, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        }

        /// <summary>
        /// 保存初始路径
        /// </summary>
        public void SaveAs(string filePath)
        {
            // Unlike Save, filePath is the complete file name, and its directory is not created.
            obj_Doc.SaveAs(filePath, System.Reflection.Missing.Value, System.Reflection.Missing.Value);
        }

        /// <summary>
        /// Gives the drawing an empty allBlocks definition with one reference to it in model space;
        /// afterwards the *ToBlock methods fill that definition, and their content appears through
        /// the reference.
        /// </summary>
        public void AddNewDoc()
        {
            //如果是第二次，需要把原来的先删除
            string blockName = "allBlocks";
            // 判断块是否存在,存在则替换，不存在则添加
            try
            {
                // Item throws when allBlocks does not exist yet, which the empty catch absorbs on
                // a first call; tempBlock is cleared before Delete so that, however the try ends,
                // the finally block is what assigns it.
                tempBlock = obj_Doc.Blocks.Item(blockName);
                AcadBlock temp = tempBlock;
                tempBlock = null;
                temp.Delete();
            }
            catch { }       
            finally
            {
                // Runs whether or not the delete worked. The reference sits at the origin with
                // scale 1 and rotation 0, so coordinates given to the *ToBlock methods equal
                // model-space coordinates.
                tempBlock = obj_Doc.Blocks.Add(new double[3] { 0, 0, 0 }, blockName);
                obj_Doc.ModelSpace.InsertBlock(new double[3] { 0, 0, 0 }, blockName, 1.0d, 1.0d, 1.0d, 0);
            }
        }

        /// <summary>
        /// Walks the allBlocks definition and gives every aligned dimension a text height of 200
        /// and the document's active text style, leaving other entities as they are; it needs
        /// AddNewDoc to have created allBlocks, since the Item lookup fails for a missing name.
        /// </summary>
        public void CopyNewDocObjectToTemplateDoc(double x, double y, double scaleX = 1.0d, double scaleY = 1.0d, double scaleZ = 1.0d, double rotation = 0)
        {
            AcadBlock blockObject = obj_Doc.Blocks.Item("allBlocks");


            for (int i = 0; i < blockObject.Count; i++)
            {
                AcadEntity entity = blockObject.Item(i);
                if (entity is AcadDimAligned)
                {
                    AcadDimAligned dim = entity as AcadDimAligned;
                    dim.TextHeight = 200;

                    dim.Update();
                    dim.TextStyle = obj_Doc.ActiveTextStyle.Name;
                }
            }
        }

        /// <summary>
        /// Makes tempDoc the current document. After the assignment the reference comparison holds,
        /// so the result is false only when tempDoc is null.
        /// </summary>
        public bool SetTempDoc()
        {
            if (tempDoc == null)
                return false;
            obj_Doc = tempDoc;
            return obj_Doc.Equals(tempDoc);
        }

        /// <summary>
        /// Saves under filePath; when a template was given to the constructor, it reopens that
        /// template as obj_Doc and closes the saved document, so the next drawing starts from a
        /// fresh copy. The new document is opened before the old one is closed, keeping obj_Doc on
        /// an open document throughout. tempBlock and the static layers still refer to the closed
        /// document until AddNewDoc and LoadLine run again.
        /// </summary>
        public void SaveAsAndNewDoc(string filePath)
        {
            SaveAs(filePath);
            if (this.tempFile != null)
            {
                AcadDocument temp = obj_Doc;
                obj_Doc = obj_Acad.Documents.Open(tempFile);
                temp.Close(System.Reflection.Missing.Value, System.Reflection.Missing.Value);
            }
        }

        /// <summary>
        /// AddLine
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="len"></param>
        /// <param name="HV">默认为0，处理横平竖直之外的问题</param>
        public void AddLine(double x, double y, double len, int HV = 0)
        {
            // HV 0 draws rightwards from (x, y) by len, and any other value draws upwards.
            // Example: (100, 50, 30) gives (100,50)-(130,50), and with HV 1 it gives
            // (100,50)-(100,80); a negative len draws left or down.
            double[] pta = new double[] { x, y, 0 };
            double[] ptb;
            if (HV == 0)
            {
                ptb = new double[] { x + len, y, 0 };
            }
            else
            {
                ptb = new double[] { x, y + len, 0 };
            }
            obj_Doc.ModelSpace.AddLine(pta, ptb);
        }
        /// <summary>
        /// 在模型空间中创建多行文本对象
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="txtHeight"></param>
        /// <param name="txtWidth"></param>
        /// <param name="txtString"></param>
        /// <returns></returns>
        public object AddMText(double x, double y, double txtHeight, double txtWidth, string txtString)
        {
            // The text is created with width 0 and resized afterwards; on MText, Width is the box
            // width that the text wraps within.
            double[] pnt = {x, y, 0 };
            AcadMText  Mtext = obj_Doc.ModelSpace.AddMText(pnt, 0,txtString);

            Mtext.Height = txtHeight;//设置字符高度
            Mtext.Width = txtWidth;//设置字符宽度
            return Mtext;
            
        }
        /// <summary>
        /// AddText
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="fontSize"></param>
        /// <param name="textString"></param>
        public void AddText(double x, double y, double fontSize, string textString)
        {

            // Draws single-line text with its insertion point at (x, y) and fontSize as text
            // height, then sets color index 3; the entity is not returned, unlike the AddText
            // overload that takes the text first.
            double[] pnt = { x, y, 0 };
            var tex = obj_Doc.ModelSpace.AddText(textString, pnt, fontSize);
            
            SetEntityColor(tex, 3);
        }

        /// <summary>
        /// size is passed as the radius, so size 50 gives a circle 100 units across centered on (x,
        /// y).
        /// </summary>
        public object AddCircle(double x, double y, double size)
        {
            double[] pnt = { x, y, 0 };
            object circle = obj_Doc.ModelSpace.AddCircle(pnt, size);

            return circle;
        }
        /// <summary>
        /// AddSquare
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        public void AddSquare(double startX, double startY, double width, double height, bool IslabelX, bool IslabelY, string text = null)
        {
            // Draws the four edges as separate lines from the lower-left corner (startX, startY):
            // bottom and top with HV 0, right and left with HV 1.
            AddLine(startX, startY, width, 0);
            AddLine(startX + width, startY, height, 1);
            AddLine(startX, startY, height, 1);
            AddLine(startX, startY + height, width, 0);
            // Optional text starts at the center point with height 120.
            if (text != null)
                AddText(startX + width / 2, startY + height / 2, 120, text);
            // Labels show the side length divided by 95 with an M suffix: height 950 gives "10M"
            // placed 250 left of the left edge at mid-height, and width 1425 gives "15M" placed
            // 220 below the bottom at mid-width. A zero-length side gets no label, and lengths
            // that are not multiples of 95 print a long decimal fraction.
            if (IslabelY)
            {
                if (height != 0)
                    AddText(startX - 250, startY + height / 2, 120, height / 95 + "M");
            }
            if (IslabelX)
            {
                if (width != 0)
                    AddText(startX + width / 2, startY - 220, 120, width / 95 + "M");
            }
        }
        /// <summary>
        /// AddHiddenLine
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="len"></param>
        /// <param name="Color"></param>
        /// <param name="HV"></param>
        /// <returns></returns>
        public object AddHiddenLine(double x, double y, double len, string Color, int HV = 0)
        {
            //横平竖直的情况
            double[] coordinates = new double[6] { x, y, 0, 0, 0, 0 };
            // The six values are the start and end vertices of a two-point multiline: HV 0 ends at
            // (x + len, y), and any other HV ends at (x, y + len).
            if (HV == 0)
            {
                coordinates[3] = x + len;
                coordinates[4] = y;
                coordinates[5] = 0;
            }
            else
            {
                coordinates[3] = x;
                coordinates[4] = y + len;
                coordinates[5] = 0;
            }
            // "Read", and any text other than "Green", yields red. The color is set on
            // TerminalsLayer itself, so it changes the color of everything on that layer that
            // takes its color from the layer, not only this line.
            AcColor colorLayer = AcColor.acRed;
            if (Color == "Read")
                colorLayer = AcColor.acRed;
            else if (Color == "Green")
                colorLayer = AcColor.acGreen;
            if (TerminalsLayer != null)
                TerminalsLayer.color = colorLayer;
            // The multiline is placed on TerminalsLayer by making that layer active for the call;
            // afterwards SwitchLayer is made active, whatever layer was active before.
            if (obj_Doc != null && TerminalsLayer != null)
                obj_Doc.ActiveLayer = TerminalsLayer;
            AcadMLine mline = obj_Doc.ModelSpace.AddMLine(coordinates);
            // Linetype scale and multiline scale are set on the new entity, and Update redraws it
            // with them.
            mline.LinetypeScale = 60;
            mline.MLineScale = 30;
            mline.Update();
            obj_Doc.ActiveLayer = SwitchLayer;
            return mline;
        } 

        /// <summary>
        /// Works like AddHiddenLine with explicit end points; the local Color is fixed to "Read",
        /// so the layer is always set to red.
        /// </summary>
        public object AddHiddenLine2(double x, double y, double x2, double y2)
        {
            string Color = "Read";
            double[] coordinates = new double[6] { x, y, 0, x2, y2, 0 };

            AcColor colorLayer = AcColor.acRed;
            if (Color == "Read")
                colorLayer = AcColor.acRed;
            else if (Color == "Green")
                colorLayer = AcColor.acGreen;
            if (TerminalsLayer != null)
                TerminalsLayer.color = colorLayer;
            if (obj_Doc != null && TerminalsLayer != null)
                obj_Doc.ActiveLayer = TerminalsLayer;
            AcadMLine mline = obj_Doc.ModelSpace.AddMLine(coordinates);
            mline.LinetypeScale = 60;
            mline.MLineScale = 30;
            mline.Update();
            obj_Doc.ActiveLayer = SwitchLayer;
            return mline;
        }

        /// <summary>
        /// Draws an ordinary line, not a multiline, on TerminalsLayer after setting that layer to
        /// red; only LinetypeScale is set on the entity, then SwitchLayer is made active again.
        /// </summary>
        public object AddOneHidenLine(double startX, double startY, double endX, double endY)
        {
            double[] points = new double[3] { startX, startY, 0 };
            double[] points2 = new double[3] { endX, endY, 0 };
            string Color = "Read";
            AcColor colorLayer = AcColor.acRed;
            if (Color == "Read")
                colorLayer = AcColor.acRed;
            else if (Color == "Green")
                colorLayer = AcColor.acGreen;
            if (TerminalsLayer != null)
                TerminalsLayer.color = colorLayer;
            if (obj_Doc != null && TerminalsLayer != null)
                obj_Doc.ActiveLayer = TerminalsLayer;
            AcadLine line = obj_Doc.ModelSpace.AddLine(points, points2);
            line.LinetypeScale = 60;
            line.Update();
            obj_Doc.ActiveLayer = SwitchLayer;
            return line;
        }

        /// <summary>
        /// 多个连线
        /// </summary>
        /// <param name="points">两两之间</param>
        public void ConnectLine(List<Point> points, int colorIndex = 7)
        {
            // Joins consecutive points with separate lines, so n points give n - 1 segments, and a
            // list of zero or one point draws nothing. The integer System.Drawing.Point
            // coordinates become doubles, and each segment gets colorIndex, 7 by default.
            for (int i = 0; i < points.Count - 1; i++)
            {
                double startX = points[i].X;
                double startY = points[i].Y;
                double endX = points[i + 1].X;
                double endY = points[i + 1].Y;
                double[] points1 = new double[3] { startX, startY, 0 };
                double[] points2 = new double[3] { endX, endY, 0 };
                AcadLine line = obj_Doc.ModelSpace.AddLine(points1, points2);
                SetEntityColor(line, colorIndex);
            }
        }

        /// <summary>
        /// Zooms only while the application window is visible; ZoomAll below zooms in either case.
        /// </summary>
        public void ZoomExtents()
        {
            if (obj_Acad.Visible)
                obj_Acad.ZoomExtents();
        }

        /// <summary>
        /// 这个方法非常耗费时间
        /// </summary>
        /// <param name="DwgName"></param>
        public void GetBlocksFromDwg(String DwgName, int times = 3)
        {
            // Creates a fresh database document on every attempt and opens DwgName into DbxDoc,
            // which InsertBlock, InsertBlockToBlock and the block-name methods read. On failure it
            // waits one second and recurses with times reduced by one: the default 3 allows four
            // attempts, and the fourth failure throws; times 0 or below throws after the first
            // failure.
            try
            {
                DbxDoc = (AxDbDocument)obj_Acad.GetInterfaceObject(proId);
                DbxDoc.Open(DwgName);
            }
            catch (System.Exception ex)
            {
                if (times > 0)
                {
                    times--;                    
                    Thread.Sleep(1000);
                    this.GetBlocksFromDwg(DwgName,times);
                }
                else
                {
                    throw new Exception("打开图形失败");
                }
              
            }
           
        }

        /// <summary>
        ///  插入图块
        /// </summary>
        /// <param name="x">插入点位置</param>
        /// <param name="y"></param>
        /// <param name="blockName"></param>
        /// <returns></returns>
        public object InsertBlock(double x, double y, String blockName, double scaleX = 1.0d, double scaleY = 1.0d, double scaleZ = 1.0d, double rotation = 0)
        {
            // Requires GetBlocksFromDwg first. The definition named blockName is copied from the
            // library into obj_Doc.Blocks, and only then is a reference inserted by that name at
            // (x, y), because InsertBlock resolves the name in the current document.
            if (null == DbxDoc)
            {
                throw new Exception("Dwg文件未加载");
            }
            AcadBlock acadblock = null;
            try
            {
                acadblock = DbxDoc.Blocks.Item(blockName);
            }
            catch (System.Exception ex)
            {
                // Any lookup failure is reported as a missing block, with the requested name in
                // the message.
                throw new Exception("找不到图块：[" + blockName + "]，请确认图库中存在！");
            }
            // The copy runs on every call, including calls for a block already copied earlier.
            DbxDoc.CopyObjects(new AcadObject[] { (AcadObject)acadblock }, obj_Doc.Blocks, System.Reflection.Missing.Value);
            double[] insPoint = new double[3] { x, y, 0 };

            AcadBlockReference blockRef = obj_Doc.ModelSpace.InsertBlock(insPoint, blockName, scaleX, scaleY, scaleZ, rotation);
            return blockRef;
        }



        /// <summary>
        /// 炸开图块
        /// </summary>
        /// <param name="obj">图块对象</param>
        /// <returns>炸开的线的对象集合</returns>
        public object[] Explode(object obj)
        {
            // Anything other than a block reference, and any failure during Explode, yields null
            // instead of an exception; on success the array holds the entities Explode produced.
            AcadBlockReference blockRef = obj as AcadBlockReference;
            if (blockRef == null)
                return null;
            try
            {
                object[] os = blockRef.Explode();//炸开(AutoCAD预定义的命令)
                return os;
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// 将取出的dwg图块插入到目前在工作的模板dwg中
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="DwgName">文件路径</param>
        public void AddBlocksFromDwg(double x, double y, String DwgName)
        {
            // Reuses DbxDoc when one exists, otherwise creates it, and opens DwgName into it,
            // replacing any library loaded before. Every definition in that file's block
            // collection is passed to CopyObjects into obj_Doc, and then a reference is inserted
            // at (x, y) whose block name is the DwgName string itself, so obj_Doc must hold a
            // definition of exactly that name by then.
            double[] pnt = { x, y, 0 };
            if (DbxDoc == null)
            {
                DbxDoc = (AxDbDocument)obj_Acad.GetInterfaceObject(proId);

            }

            DbxDoc.Open(DwgName);
            foreach (AcadBlock acadBlock in DbxDoc.Blocks)
            {
                DbxDoc.CopyObjects(new AcadObject[] { (AcadObject)acadBlock }, obj_Doc.Blocks, System.Reflection.Missing.Value);
            }

            //给当前的文档模块文件添加图块
            obj_Doc.ModelSpace.InsertBlock(pnt, DwgName, 1.0d, 1.0d, 1.0d, 0);
        }
        /// <summary>
        /// 关闭打开连接
        /// </summary>
        public void Dispose()
        {
            // Disposes only the connector; open documents and the static layer fields are left as
            // they are.
            if (cad != null)
                cad.Dispose();
        }
        public void SetFormSize(int width, int height)
        {
            // Sizes the application window through the connector, which has to exist.
            cad.Application.Width = width;
            cad.Application.Height = height;
        }

        public void SetFormLocation(int left, int top)
        {
            cad.Application.WindowLeft = left;
            cad.Application.WindowTop = top;
        }

        /// <summary>
        /// zoom all
        /// </summary>
        public void ZoomAll()
        {
            obj_Acad.ZoomExtents();
        }


        /// <summary>
        /// 添加文本 - 同时可以创建 不可编辑文本/可编辑文本
        /// </summary>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <param name="height"></param>
        /// <param name="rAngle">倾斜度，默认为0度</param>
        public object AddText(string text, double pointX, double pointY, double height, double rAngle = 0)
        {
            // Creates the text at the given height and, for a non-zero rAngle, rotates it about
            // its own insertion point; Rotate takes radians, so a quarter turn is Math.PI / 2, not
            // 90. The entity is returned for later moving or coloring.
            AcadText newText = obj_Doc.ModelSpace.AddText(text, new double[] { pointX, pointY, 0 }, height);

            if (rAngle != 0)
            {
                newText.Rotate(newText.InsertionPoint, rAngle);
            }
            return newText;
        }

        /// <summary>
        /// 添加多行文本
        /// </summary>
        /// <param name="text"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <param name="width"></param>
        /// <param name="textHeight"></param>
        public object AddMText(string text, double pointX, double pointY, double width, double textHeight)
        {
            // Passes width straight to AddMText as the wrap width and sets only Height afterwards;
            // the argument order differs from the other AddMText overload, with the text first and
            // the width before the height.
            AcadMText newText = obj_Doc.ModelSpace.AddMText(new double[] { pointX, pointY, 0 }, width, text);
            newText.Height = textHeight;
            return newText;
        }

        /// <summary>
        /// 添加线
        /// 为了沟通多个画线才新加的
        /// </summary>
        /// <param name="startX"></param>
        /// <param name="startY"></param>
        /// <param name="endX"></param>
        /// <param name="endY"></param>
        public object AddLine2(double startX, double startY, double endX, double endY)
        {
            // Takes absolute endpoints, unlike AddLine's start plus length; no color or layer is
            // set, so the line lands on the active layer.
            double[] points = new double[3] { startX, startY, 0 };
            double[] points2 = new double[3] { endX, endY, 0 };
            AcadLine line = obj_Doc.ModelSpace.AddLine(points, points2);
            return line;
        }
        /// <summary>
        /// 添加线类型
        /// </summary>
        /// <param name="lineType"></param>
        private void LoadLineTypeIfMissing(string lineType)
        {
            // Looks for lineType by exact, case-sensitive name among the document's linetypes and
            // loads it from acad.lin only when it is absent; a name that acad.lin lacks makes Load
            // throw to the caller.
            bool lineTypeExist = false;
            for (int i = 0; i < obj_Doc.Linetypes.Count; i++)
            {
                if (obj_Doc.Linetypes.Item(i).Name == lineType)
                {
                    lineTypeExist = true;
                    break;
                }
            }
            if (!lineTypeExist)
            {
                obj_Doc.Linetypes.Load(lineType, "acad.lin");
            }
        }

        /// <summary>
        /// 设置线条类型
        /// </summary>
        /// <param name="cadObj"></param>
        /// <param name="lineType"></param>
        public object SetLineTye(object cadObj, string lineType)
        {
            // Only plain lines are handled, and any other object comes back unchanged; the
            // linetype is loaded if needed before the assignment, so Linetype names a linetype
            // present in the document.
            AcadLine line = cadObj as AcadLine;
            if (line == null)
                return cadObj;

            LoadLineTypeIfMissing(lineType);

            line.Linetype = lineType;

            return line;
        }
        /// <summary>
        /// 添加多段线
        /// </summary>
        /// <param name="points"></param>
        /// <param name="colorIndex"></param>
        public object AddPolyline(List<double> points, int colorIndex = -1)
        {
            // Null or empty input returns null. points is a flat x, y list, and each pair becomes
            // an x, y, 0 triple, so the array needs n/2 + n slots. Example: {0,0, 100,0, 100,50}
            // (6 values) gives 9 coordinates 0,0,0, 100,0,0, 100,50,0. An odd count makes the last
            // pass read past the list and throw.
            if (points == null || points.Count <= 0)
                return null;
            double[] coordinates = new double[((points.Count / 2) + points.Count)];
            int indexOld = 0;
            for (int i = 0; i < coordinates.Length; i += 3)
            {
                coordinates[i] = points[indexOld];
                coordinates[i + 1] = points[indexOld + 1];
                coordinates[i + 2] = 0;
                indexOld += 2;
            }
            // A negative colorIndex, the default, leaves the polyline's color unset.
            AcadPolyline polyline = obj_Doc.ModelSpace.AddPolyline(coordinates);

            if (colorIndex >= 0)
            {
                SetEntityColor(polyline, colorIndex);
            }
            return polyline;
        }

        /// <summary>
        /// 添加多条直线
        /// </summary>
        public object AddMLine(List<double> points)
        {
            // Uses the same x, y to x, y, 0 expansion as AddPolyline but without the null or empty
            // check, so null input throws here.
            double[] coordinates = new double[((points.Count / 2) + points.Count)];
            int indexOld = 0;
            for (int i = 0; i < coordinates.Length; i += 3)
            {
                coordinates[i] = points[indexOld];
                coordinates[i + 1] = points[indexOld + 1];
                coordinates[i + 2] = 0;
                indexOld += 2;
            }
            AcadMLine mline = obj_Doc.ModelSpace.AddMLine(coordinates);
            return mline;
        }


        public AcadEntity GetAcadEntityByObjectId(string objectId)
        {
            // objectId must be a decimal integer string, or Int64.Parse throws. The model space is
            // scanned in order and the first entity with a matching ObjectID is returned, null
            // when none matches; the cost grows with the number of entities.
            long id = Int64.Parse(objectId);
            for (int i = 0; i < obj_Doc.ModelSpace.Count; i++)
            {
                if (obj_Doc.ModelSpace.Item(i).ObjectID == id)
                {
                    return obj_Doc.ModelSpace.Item(i);
                }
            }
            return null;
        }
        /// <summary>
        /// 移动某个实体
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void MoveEntity(object entity, double x, double y)
        {
            // Moves by a displacement, not to a position: the base point is the origin, so (x, y)
            // is added to every point. Example: an entity at (100, 50) moved with (10, 20) ends at
            // (110, 70). A non-entity argument throws NullReferenceException.
            AcadEntity acadEntity = entity as AcadEntity;

            double[] fromPoint = new double[3] { 0,0,0};
            double[] toPoint = new double[3] { x, y,0 };
            acadEntity.Move(fromPoint,toPoint);
        }
        /// <summary>
        /// 移动Block
        /// </summary>
        /// <param name="block"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void MoveBlock(object block, double x, double y)
        {

            // Moves to an absolute position: the displacement runs from the reference's current
            // insertion point to (x, y), so the insertion point ends exactly there. Example:
            // inserted at (100, 50), a call with (300, 0) shifts it by (200, -50).
            AcadBlockReference blockRef = block as AcadBlockReference;
            
            double[] points =GetAcadBlockReferenceInsertionPoint(blockRef);
            double[] points2 = new double[3] { x, y, 0 };

            blockRef.Move(points, points2);
        }
        /// <summary>
        /// 设置线条颜色
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="colorIndex">颜色索引</param>
        public void SetEntityColor(object entity, int colorIndex)
        {
            // Null is ignored; the int is cast to ACAD_COLOR, so it is a color index such as 1 for
            // red or 3 for green, and a non-entity object throws on the assignment.
            if (entity == null)
                return;
            AcadEntity acadEntity = entity as AcadEntity;
            acadEntity.color = (ACAD_COLOR)colorIndex;
        }
        /// <summary>
        ///  拷贝
        /// </summary>
        /// <param name="entity"></param>
        public object CopyEntity(object entity)
        {
            // Copy creates the duplicate in the same owner at the same place; MoveEntity or
            // MoveBlock can then shift it.
            AcadEntity acadEntity = entity as AcadEntity;
            AcadEntity newObj = (AcadEntity)acadEntity.Copy();
            AcadUCS ucs = obj_Doc.UserCoordinateSystems.Count > 0 ? obj_Doc.UserCoordinateSystems.Item(0) : null;
            
            return newObj;
        }
        /// <summary>
        /// 旋转
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="baseX"></param>
        /// <param name="baseY"></param>
        /// <param name="angle"></param>
        public void Rotate(object entity, double baseX, double baseY, double angle)
        {
            // Rotates in place about (baseX, baseY); the angle is in radians, so Math.PI turns a
            // shape half way round.
            AcadEntity acadEntity = entity as AcadEntity;

            acadEntity.Rotate(new double[] { baseX, baseY, 0 }, angle);
        }




        /// <summary>
        /// Same rotation as Rotate, returning the entity it was given so that calls can be chained.
        /// </summary>
        public object Rolate(object entity, double baseX, double baseY, double angle)
        {
            AcadEntity acadEntity = entity as AcadEntity;
            acadEntity.Rotate(new double[] { baseX, baseY, 0 }, angle);
            return acadEntity;
        }




        /// <summary>
        /// 镜像
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <param name="point2X"></param>
        /// <param name="point2Y"></param>
        public object Mirror(object entity, double pointX, double pointY, double point2X, double point2Y, bool deleteSource = false)
        {
            // The mirrored copy across the axis through the two points is created and returned;
            // with deleteSource the original is deleted afterwards, which has to follow the mirror
            // because the copy is made from it.
            AcadEntity acadEntity = entity as AcadEntity;

            var result = acadEntity.Mirror(new double[] { pointX, pointY, 0 }, new double[] { point2X, point2Y, 0 });

            if (deleteSource)
            {
                acadEntity.Delete();
            }

            return result;
        }
        /// <summary>
        /// 环形阵列
        /// </summary>
        /// <param name="entity"></param>
        public void Polar(object entity)
        {
            // Uses fixed arguments: 30 objects, fill angle 10 and a zeroed array, the origin, as
            // center; the created copies are not returned.
            AcadEntity acadEntity = entity as AcadEntity;
            acadEntity.ArrayPolar( 30, 10, new double[3] );
        }
        /// <summary>
        /// 矩形
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="NumberOfRows"></param>
        /// <param name="NumberOfColumns"></param>
        /// <param name="NumberOfLevels"></param>
        /// <param name="DistBetweenRows"></param>
        /// <param name="DistBetweenCols"></param>
        /// <param name="DistBetweenLevels"></param>
        public void Rectangular(object entity, int NumberOfRows, int NumberOfColumns, int NumberOfLevels, double DistBetweenRows, double DistBetweenCols, double DistBetweenLevels)
        {
            // Copies the entity into a grid of rows, columns and levels with the given spacings;
            // the created copies are not returned.
            AcadEntity acadEntity = entity as AcadEntity;
            acadEntity.ArrayRectangular(NumberOfRows, NumberOfColumns, NumberOfLevels, DistBetweenRows, DistBetweenCols, DistBetweenLevels);
        }
        /// <summary>
        /// 选择矩形框类的实体
        /// 如果选择集的名称不存在，那么报错
        /// </summary>
        /// <param name="obj"></param>
        public void Select(object obj, string setsName)
        {
            // Adds to the named set whatever lies at the block reference's insertion point; group
            // code 0 filters on entity type, and "*" accepts every type. obj has to be a block
            // reference.
            AcadBlockReference block = obj as AcadBlockReference;

            AcadSelectionSet allDocSet = obj_Doc.SelectionSets.Item(setsName);
            short[] groupCode = { 0 };
            object[] filterData = { "*" };
            allDocSet.SelectAtPoint(block.InsertionPoint, groupCode, filterData);
        }
        /// <summary>
        /// 创建选择集
        /// </summary>
        /// <param name="name"></param>
        public void CreateSelectSet(string name)
        {
            // Select and ScaleSelectSet find the set by the name given here.
            obj_Doc.SelectionSets.Add(name);
        }
        /// <summary>
        /// 缩放选择集
        /// </summary>
        /// <param name="name"></param>
        public void ScaleSelectSet(string name)
        {
            // Halves every entity in the named set about the origin, so positions halve as well: a
            // point at (200, 100) moves to (100, 50).
            AcadSelectionSet selectionSet = obj_Doc.SelectionSets.Item(name);
            double[] basePoint = { 0, 0, 0 };
            for (int i = 0; i < selectionSet.Count; i++)
            {
                AcadEntity entity =selectionSet.Item(i);
                entity.ScaleEntity(basePoint, 0.5);
            }
        }

        /// <summary>
        /// 清空当前选择集
        /// </summary>
        public void ClearSelect()
        {
            // Clears the active selection set, not the named sets used by Select and
            // ScaleSelectSet.
            obj_Doc.ActiveSelectionSet.Clear();
        }

        /// <summary>
        /// 得到实体的坐标
        /// </summary>
        /// <returns></returns>
        public object GetEntityCoord(object obj)
        {
            // Only block references give a result, their insertion point as a boxed three-element
            // double array; every other entity type returns an empty string, so callers have to
            // check the returned type, and a non-entity argument throws.
            AcadEntity entity = obj as AcadEntity;
            switch (entity.ObjectName)
            {
                case "AcDbBlockReference":
                    AcadBlockReference temp =  obj as AcadBlockReference;
                    return temp.InsertionPoint;
                default:
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// Autocad缩放
        /// </summary>
        /// <param name="scaleX"></param>
        /// <param name="scaleY"></param>
        /// <param name="scaleZ"></param>
        public void ScaleSelect(double scaleX, double scaleY, double scaleZ = 1)
        {
        }

        /// <summary>
        /// autocad 标注
        /// </summary>
        /// <param name="points"></param>
        /// <param name="textDis">标注文本与直线的距离</param>
        public object AddDimAligned(object points, double textDis)
        {
            // points is a flat double array x1, y1, x2, y2. The text sits textDis away from the
            // segment at its midpoint: the vertical pair (0,0)-(0,400) with textDis 100 gives
            // location (100, 200), and the horizontal pair (0,0)-(600,0) gives (300, 100). Equal x
            // values take the vertical branch, so a zero-length segment is accepted; slanted
            // segments throw.
            double[] tempArray = points as double[];
            double[] p1 = new double[3] { tempArray[0], tempArray[1], 0 };
            double[] p2 = new double[3] { tempArray[2], tempArray[3], 0 };
            double[] location = new double[3];
            if (p1[0] == p2[0])
            {
                location[0] = p1[0] + textDis;
                if (p1[1] > p2[1])
                {
                    location[1] = (p1[1] - p2[1]) / 2 + p2[1];
                }
                else
                {
                    location[1] = (p2[1] - p1[1]) / 2 + p1[1];
                }
            }
            else if (p1[1] == p2[1])
            {
                location[1] = p1[1] + textDis;
                if (p1[0] > p2[0])
                {
                    location[0] = (p1[0] - p2[0]) / 2 + p2[0];
                }
                else
                {
                    location[0] = (p2[0] - p1[0]) / 2 + p1[0];
                }
            }
            else
            {
                throw new Exception("直线标注，只能垂直或者横着");
            }
            AcadDimAligned dim = obj_Doc.ModelSpace.AddDimAligned(p1, p2, location);
            // Text height 119 and fractional units are set on each dimension made here; the block
            // variant sets arrowhead size and precision instead of units.
            dim.TextHeight = 119;
            dim.UnitsFormat = AcDimLUnits.acDimLFractional;
            return dim;
        }

        /// <summary>
        /// Dimensions an existing line with the text offset fixed at 100, at the midpoint: to the
        /// right of a vertical line and above any other line. Unlike the overload above, slanted
        /// lines take the second branch, and the dimension is not returned.
        /// </summary>
        public void AddDimAligned(object objAcad)
        {
            AcadLine line = objAcad as AcadLine;

            double[] p1 = line.StartPoint as double[];
            double[] p2 = line.EndPoint as double[];

            double[] location = new double[3];
            if (p1[0] == p2[0])
            {
                location[0] = p1[0] + 100;
                location[1] = (p2[1] - p1[1]) / 2 + p1[1];
                location[2] = 0;
            }
            else
            {
                location[0] = (p2[0] - p1[0]) / 2 + p1[0];
                location[1] = p1[1] + 100;
                location[2] = 0;
            }
            obj_Doc.ModelSpace.AddDimAligned(line.StartPoint, line.EndPoint, location);
        }


        /// <summary>
        /// 表格操作代码
        /// </summary>
        /// <param name="pointX"></param>
        /// <param name="pointY"></param>
        /// <param name="rows"></param>
        /// <param name="columns"></param>
        /// <param name="rowHeight"></param>
        /// <param name="columnWidth"></param>
        /// <param name="isFirstMerge">是否先合并表格第一行，从而必须添加标题行，否则无标题行直接第一行就是数据行</param>
        /// <returns>对象</returns>
        public object AddTable(double pointX, double pointY, int rows, int columns, double rowHeight, double columnWidth, bool isFirstMerge = true)
        {
            // rowHeight and columnWidth apply to all cells at first, and TableSetColumnWidth
            // changes one column later. With isFirstMerge false, the first row is formatted as a
            // data row and unmerged, so row 0 holds data rather than a title, and Update refreshes
            // the layout.
            AcadTable table = obj_Doc.ModelSpace.AddTable(new double[] { pointX, pointY, 0 }, rows, columns, rowHeight, columnWidth);
            if (!isFirstMerge)
            {
                table.SetCellFormat(0, 0, AcRowType.acDataRow.ToString());
                table.UnmergeCells(0, 0, 0, columns - 1);
                table.Update();
            }
            return table;
        }

        /// <summary>
        /// （一个一个小单元格上面）表格合并
        /// </summary>
        public void TableMergeCells(object objTable, int minRow, int maxRow, int minCol, int maxCol)
        {
            AcadTable table = objTable as AcadTable;
            // Merges the inclusive block from (minRow, minCol) to (maxRow, maxCol), rows first:
            // (0, 0, 0, 3) merges the first four cells of row 0.
            table.MergeCells(minRow, maxRow, minCol, maxCol);
        }

        public void TableSetColumnWidth(object objTable,int  col,double width)
        {
            AcadTable table = objTable as AcadTable;

            table.SetColumnWidth(col, width);
        }

        /// <summary>
        /// 表格插入文字
        /// </summary>
        /// <param name="objTable"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="fontHeight"></param>
        /// <param name="text"></param>
        public void TableCellsText(object objTable, int row, int col, double fontHeight, string text)
        {
            AcadTable table = objTable as AcadTable;

            // SetTextHeight is keyed by row type, not by cell: the row's type is read and the
            // height is applied to all rows of that type, so two data rows cannot get different
            // heights through this method.
            table.SetTextHeight((int)table.GetRowType(row), fontHeight);
            table.SetText(row, col, text);
        }

        /// <summary>
        /// 表格添加文本且居中
        /// </summary>
        /// <param name="objTable"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="fontHeight"></param>
        /// <param name="text"></param>
        public void TableCellsTextAndCenter(object objTable, int row, int col, double fontHeight, string text)
        {
            // The text is set before the alignment; the AcCellAlignment value travels as an int
            // and is cast back in TableCellsAlignment.
            TableCellsText(objTable, row, col, fontHeight, text);
            TableCellsAlignment(objTable, row, col, (int)AcCellAlignment.acMiddleCenter);
        }

        /// <summary>
        /// 表格内容颜色设置
        /// </summary>
        /// <param name="objTable"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="acColor">颜色 AcColor</param>
        public void TableCellsContantColor(object objTable, int row, int col, int acColor)
        {
            AcadTable table = objTable as AcadTable;

            // The cell's color object is read, its index changed and then written back with
            // SetCellContentColor, which is the call that applies it.
            AcadAcCmColor cmColor = table.GetCellContentColor(row, col);

            cmColor.ColorIndex = (AcColor)acColor;//color
            table.SetCellContentColor(row, col, cmColor);
        }
        /// <summary>
        /// 表格左下角坐标及宽高
        /// </summary>
        /// <param name="objTable"></param>
        /// <returns></returns>
        public double[] TablePosition(object objTable)
        {
            AcadTable table = objTable as AcadTable;
            // Returns four values: x and y of the insertion point, then Width and Height; z is
            // dropped.
            double[] tableInsert = table.InsertionPoint as double[];//左下角的坐标

            double width = table.Width;
            double height = table.Height;
            return new double[] { tableInsert[0], tableInsert[1], width, height };
        }

        public void TableMoveTo(object objTable, double pointX, double pointY)
        {
            AcadTable table = objTable as AcadTable;
            double[] currentInsert = table.InsertionPoint as double[];
            double[] newInsert = new double[3] { pointX, pointY, 0 };

            // Moves by the difference between the current insertion point and (pointX, pointY), so
            // the insertion point ends at that position wherever it was before.
            table.Move(currentInsert, newInsert);
        }

        /// <summary>
        /// 表格方向设置
        /// </summary>
        /// <param name="objTabel"></param>
        /// <param name="topToBottom"></param>
        public void TabelCellsDir(object objTabel, bool topToBottom)
        {
            //表格方向设置：top->to->bottom
            AcadTable table = objTabel as AcadTable;

            table.FlowDirection = topToBottom ? AcTableDirection.acTableTopToBottom : AcTableDirection.acTableBottomToTop;

        }

        /// <summary>
        /// 单元格对齐方式 设置
        /// </summary>
        /// <param name="objTable"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <param name="alignmentNum"></param>
        public void TableCellsAlignment(object objTable, int row, int col, int alignmentNum)
        {
            AcadTable table = objTable as AcadTable;

            table.SetCellAlignment(row, col, (AcCellAlignment)alignmentNum);
        }

        /// <summary>
        /// Appends rowCount rows of rowHeight after the last row and returns the old row count,
        /// which is the index of the first new row: a 5-row table given 3 rows returns 5, and the
        /// new rows are 5 to 7.
        /// </summary>
        public int TableRowAdd(object objTable, int rowCount, double rowHeight)
        {
            AcadTable table = objTable as AcadTable;
            int oldRowsCount = table.Rows;
            table.InsertRows(oldRowsCount, rowHeight, rowCount);
            table.Update();
            return oldRowsCount;
        }


        /// <summary>
        /// 缩放
        /// </summary>
        public void Scale(object entity, double basePointX, double basePointY, double scaleFactor)
        {
            // Non-entities are ignored; scaleFactor multiplies distances from the base point, so
            // with base (0, 0) and factor 2 a point at (10, 5) goes to (20, 10).
            AcadEntity acadEntity = entity as AcadEntity;
            if (null == acadEntity)
                return;

            acadEntity.ScaleEntity(new double[] { basePointX, basePointY, 0 }, scaleFactor);
        }

        /// <summary>
        /// 缩放全部
        /// </summary>
        public void ScaleAll(double basePointX, double basePointY, double scaleFactor)
        {
            // Scales each model-space entity about the same base point, so the drawing grows or
            // shrinks as one piece; the index loop holds because scaling neither adds nor removes
            // items.
            for (int i = 0; i < obj_Doc.ModelSpace.Count; i++)
            {
                AcadEntity entity = obj_Doc.ModelSpace.Item(i) as AcadEntity;
                if (entity != null)
                {
                    this.Scale(entity, basePointX, basePointY, scaleFactor);
                }
            }
        }
        /// <summary>
        /// 拉伸
        /// </summary>
        public void Strech()
        {
        }

        /// <summary>
        /// Returns an empty list when no library is loaded. Names starting with * (such as the
        /// model and paper space blocks) or containing $ are left out, and the rest are listed in
        /// collection order.
        /// </summary>
        public List<string> GetBlockItemNames()
        {
            List<string> itemNames = new List<string>();

            if (DbxDoc == null)
            {
                return itemNames;
            }


            for (int i = 0; i < DbxDoc.Blocks.Count; i++)
            {
                AcadBlock block = DbxDoc.Blocks.Item(i);
                //system defined block
                if (block.Name.StartsWith("*") || block.Name.Contains('$'))
                {
                    continue;
                }
                itemNames.Add(block.Name);
            }

            return itemNames;
        }

        /// <summary>
        /// Deletes the matching definition from the loaded library in memory only; the file changes
        /// only when DbxDoc is saved, as RenameBlockItemName does. With no library loaded, DbxDoc
        /// is null and this throws.
        /// </summary>
        public void DeleteBlockItem(string name)
        {
            for (int i = 0; i < DbxDoc.Blocks.Count; i++)
            {
                AcadBlock block = DbxDoc.Blocks.Item(i);
                if (block.Name == name)
                {
                    block.Delete();
                }
            }

        }

        public void RenameBlockItemName(string oldName, string newName, String fileName = null)
        {
            // Item throws when oldName is absent, before the try is reached. A failed rename
            // is rethrown without saving; otherwise, with fileName given, the whole library
            // is saved to that file.
            AcadBlock block = DbxDoc.Blocks.Item(oldName);
            try
            {
                block.Name = newName;
            }
            catch (Exception ex)
            {
                throw;
            }

            if (null != fileName)
            {
                DbxDoc.SaveAs(fileName);
            }
        }

        /// <summary>
        /// 添加矩形框的四条线
        /// </summary>
        public object AddRectangle(double leftUpX, double leftUpY, double rightDownX, double rightDownY, double width, double height)
        {
            // Draws four separate lines, the first two from (leftUpX, leftUpY) and the last two
            // from (rightDownX, rightDownY), and returns them in an object array for later moving
            // or deleting.
            object Line1 = obj_Doc.ModelSpace.AddLine(new double[] { leftUpX, leftUpY, 0 }, new double[] { leftUpX + width, leftUpY, 0 });
            object Line2 = obj_Doc.ModelSpace.AddLine(new double[] { leftUpX, leftUpY, 0 }, new double[] { leftUpX, leftUpY + height, 0 });
            object Line3 = obj_Doc.ModelSpace.AddLine(new double[] { rightDownX, rightDownY, 0 }, new double[] { rightDownX - width, rightDownY, 0 });
            object Line4 = obj_Doc.ModelSpace.AddLine(new double[] { rightDownX, rightDownY, 0 }, new double[] { rightDownX, rightDownY - height, 0 });
            object[] objects = new object[] { Line1, Line2, Line3, Line4 };

            return objects;
        }

        public void DeleteObj(Object obj)
        {
            // A non-entity argument throws NullReferenceException.
            AcadEntity entity = obj as AcadEntity;
            entity.Delete();
        }

        public double[] GetAcadBlockReferenceInsertionPoint(object obj)
        {
            // obj must be a block reference; the insertion point comes out as a three-element
            // double array, and a non-block argument throws at the property read.
            AcadBlockReference block = obj as AcadBlockReference;
            return block.InsertionPoint as double[];
        }


        public void Printer()
        {
        }


        public void Open(String filePath)
        {
            // Opens filePath as another document and shows the application, but obj_Doc is left
            // unchanged, so the drawing methods keep targeting the previous document.
            obj_Acad.Documents.Open(filePath);
            Visible = true;
        }


        /// <summary>
        /// entity1作为模板，深度拷贝给entity2
        /// </summary>
        /// <param name="entity1"></param>
        /// <param name="entity2"></param>
        /// <param name="doc"></param>
        private void SetCommonProperties(IAcadObject entity1, IAcadObject entity2, AcadDocument doc)
        {
            // Gives the new entity the source's layer and look. When doc has no layer of that
            // name, one is created with the linetype, lineweight, color and material of the source
            // document's layer, loading the linetype first so the layer can reference it.
            AcadEntity entityCopyFrom = entity1 as AcadEntity;
            AcadEntity entityCopyTo = entity2 as AcadEntity;

            bool included = false;
            for (int i = 0; i < doc.Layers.Count; i++)
            {
                AcadLayer tempLayer = doc.Layers.Item(i);
                if (tempLayer.Name == entityCopyFrom.Layer)
                {
                    included = true;
                    break;
                }
            }
            if (!included)
            {
                AcadLayer layer = doc.Layers.Add(entityCopyFrom.Layer);
                AcadDocument tempDoc = entityCopyFrom.Document;
                AcadLayer tempLayer = tempDoc.Layers.Item(entityCopyFrom.Layer);
                this.AddLineType(doc, tempLayer.Linetype);
                layer.Linetype = tempLayer.Linetype;
                layer.Lineweight = tempLayer.Lineweight;
                layer.TrueColor = tempLayer.TrueColor;
                layer.Material = tempLayer.Material;

            }

            // Entity properties are copied once the layer exists in doc, and the entity's linetype
            // goes through AddLineType first for the same reason.
            entityCopyTo.Layer = entityCopyFrom.Layer;
            this.AddLineType(doc, entityCopyFrom.Linetype);
            entityCopyTo.Linetype = entityCopyFrom.Linetype;
            entityCopyTo.Lineweight = entityCopyFrom.Lineweight;
            entityCopyTo.Material = entityCopyFrom.Material;
            entityCopyTo.TrueColor = entityCopyFrom.TrueColor;

        }
        /// <summary>
        /// Does nothing when doc already holds lineTypeName. Otherwise each .lin file in the
        /// application's Files\Lin folder is tried in the order GetFiles returns them, and the
        /// first successful Load wins; if none defines the name, an exception naming the linetype
        /// is thrown, and a missing folder makes GetFiles throw.
        /// </summary>
        private void AddLineType(AcadDocument doc, string lineTypeName)
        {
            bool included = false;
            for (int i = 0; i < doc.Linetypes.Count; i++)
            {
                AcadLineType tempLineType = doc.Linetypes.Item(i);
                if (tempLineType.Name == lineTypeName)
                {
                    included = true;
                    break;
                }
            }
            if (!included)
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "Files\\Lin\\";

                DirectoryInfo info = new DirectoryInfo(path);

                FileInfo[] linFiles = info.GetFiles("*.lin");
                foreach (var linfile in linFiles)
                {
                    try
                    {
                        doc.Linetypes.Load(lineTypeName, linfile.FullName);
                        included = true;
                        break;
                    }
                    catch { continue; }
                }
                if (!included)
                {
                    throw new Exception("加载线型失败！" + lineTypeName);
                }
            }

        }
        /// <summary>
        /// 将实体拷贝到块
        /// </summary>
        /// <param name="acadBlock"></param>
        /// <param name="entity"></param>
        /// <param name="doc"></param>
        private void CopyObjectToBlock(AcadBlock acadBlock, AcadEntity entity, AcadDocument doc)
        {
            // Rebuilds lines, circles, arcs and 2D polylines in acadBlock from their geometry and
            // copies their properties through SetCommonProperties; other types are only written to
            // the debug output. The source entity is deleted in every case, so entities of
            // unhandled types disappear without a copy.
            switch (entity.EntityName)
            {
                case "AcDbLine":
                    AcadLine line = entity as AcadLine;
                    AcadLine tempLine = acadBlock.AddLine(line.StartPoint, line.EndPoint);
                    SetCommonProperties(line, tempLine, doc);
                    break;
                case "AcDbCircle":
                    AcadCircle circle = entity as AcadCircle;
                    AcadCircle tempCircle = acadBlock.AddCircle(circle.Center, circle.Radius);
                    SetCommonProperties(circle, tempCircle, doc);
                    break;
                case "AcDbArc":
                    AcadArc arc = entity as AcadArc;
                    AcadArc tempArc = acadBlock.AddArc(arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle);
                    SetCommonProperties(arc, tempArc, doc);
                    break;
                case "AcDb2dPolyline":
                    AcadPolyline polyline = entity as AcadPolyline;
                    AcadPolyline tempPolyline = acadBlock.AddPolyline(polyline.Coordinates);
                    SetCommonProperties(polyline, tempPolyline, doc);
                    break;
                default:
                    Debug.WriteLine(entity.EntityName);
                    break;
            }
            entity.Delete();
        }

        public object AddPolylineToBlock(List<double> points, int colorIndex = -1)
        {
            // Same flat x, y expansion and null or empty handling as AddPolyline, but the polyline
            // goes into the allBlocks definition, so AddNewDoc must run first.
            if (points == null || points.Count <= 0)
                return null;
            double[] coordinates = new double[((points.Count / 2) + points.Count)];
            int indexOld = 0;
            for (int i = 0; i < coordinates.Length; i += 3)
            {
                coordinates[i] = points[indexOld];
                coordinates[i + 1] = points[indexOld + 1];
                coordinates[i + 2] = 0;
                indexOld += 2;
            }
            AcadPolyline polyline = tempBlock.AddPolyline(coordinates);

            if (colorIndex >= 0)
            {
                SetEntityColor(polyline, colorIndex);
            }
            return polyline;
        }

        /// <summary>
        /// Placement is computed exactly as in AddDimAligned: text textDis away at the midpoint,
        /// vertical or horizontal segments only.
        /// </summary>
        public object AddDimAlignedToBlock(object points, double textDis)
        {
            double[] tempArray = points as double[];
            double[] p1 = new double[3] { tempArray[0], tempArray[1], 0 };
            double[] p2 = new double[3] { tempArray[2], tempArray[3], 0 };
            double[] location = new double[3];
            if (p1[0] == p2[0])
            {
                location[0] = p1[0] + textDis;
                if (p1[1] > p2[1])
                {
                    location[1] = (p1[1] - p2[1]) / 2 + p2[1];
                }
                else
                {
                    location[1] = (p2[1] - p1[1]) / 2 + p1[1];
                }
            }
            else if (p1[1] == p2[1])
            {
                location[1] = p1[1] + textDis;
                if (p1[0] > p2[0])
                {
                    location[0] = (p1[0] - p2[0]) / 2 + p2[0];
                }
                else
                {
                    location[0] = (p2[0] - p1[0]) / 2 + p1[0];
                }
            }
            else
            {
                throw new Exception("直线标注，只能垂直或者横着");
            }
            // Added to the allBlocks definition with text height 119, arrowhead size 120 and
            // whole-number precision, and Update applies those settings.
            AcadDimAligned dim = tempBlock.AddDimAligned(p1, p2, location);
            dim.TextHeight = 119;
            dim.ArrowheadSize = 120;
            dim.PrimaryUnitsPrecision = AcDimPrecision.acDimPrecisionZero;
            dim.Update();
            return dim;
        }

        /// <summary>
        /// Same as the model-space AddText with rotation, but inside allBlocks; rAngle is in
        /// radians about the text's insertion point.
        /// </summary>
        public object AddTextToBlock(string text, double pointX, double pointY, double height, double rAngle = 0)
        {
            AcadText newText = tempBlock.AddText(text, new double[] { pointX, pointY, 0 }, height);

            if (rAngle != 0)
            {
                newText.Rotate(newText.InsertionPoint, rAngle);
            }
            return newText;
        }

        /// <summary>
        /// Absolute endpoints inside allBlocks, which match model-space coordinates because
        /// AddNewDoc inserts the block at the origin with scale 1.
        /// </summary>
        public object AddLineToBlock(double startX, double startY, double endX, double endY)
        {
            double[] points = new double[3] { startX, startY, 0 };
            double[] points2 = new double[3] { endX, endY, 0 };
            AcadLine line = tempBlock.AddLine(points, points2);
            return line;
        }

        /// <summary>
        /// Created with width 0, then Height and Width are set, as in the model-space AddMText.
        /// </summary>
        public object AddMTextToBlock(double x, double y, double txtHeight, double txtWidth, string txtString)
        {

            double[] pnt = { x, y, 0 };
            AcadMText Mtext = tempBlock.AddMText(pnt, 0, txtString);

            Mtext.Height = txtHeight;//设置字符高度
            Mtext.Width = txtWidth;//设置字符宽度
            return Mtext;

        }

        /// <summary>
        /// size is the radius of the circle added inside allBlocks.
        /// </summary>
        public object AddCircleToBlock(double x, double y, double size)
        {
            double[] pnt = { x, y, 0 };
            object circle = tempBlock.AddCircle(pnt, size);

            return circle;
        }

        /// <summary>
        /// Returns null until AddNewDoc has created tempBlock. The definition is copied from the
        /// library into obj_Doc.Blocks and then referenced from inside allBlocks, giving a nested
        /// block; with no library loaded, DbxDoc is null, the lookup fails inside the try, and the
        /// failure is reported as a missing block.
        /// </summary>
        public object InsertBlockToBlock(double x, double y, String blockName, double scaleX = 1.0d, double scaleY = 1.0d, double scaleZ = 1.0d, double rotation = 0)
        {
            if (tempBlock == null)
                return null;
            AcadBlock acadblock = null;
            try
            {
                acadblock = DbxDoc.Blocks.Item(blockName);
            }
            catch (System.Exception ex)
            {
                throw new Exception("找不到图块：[" + blockName + "]，请确认图库中存在！");
            }

            DbxDoc.CopyObjects(new AcadObject[] { (AcadObject)acadblock }, obj_Doc.Blocks, System.Reflection.Missing.Value);

            double[] insPoint = new double[3] { x, y, 0 };

            AcadBlockReference blockRef = tempBlock.InsertBlock(insPoint, blockName, scaleX, scaleY, scaleZ, rotation);

            return blockRef;
        }
    }
}
