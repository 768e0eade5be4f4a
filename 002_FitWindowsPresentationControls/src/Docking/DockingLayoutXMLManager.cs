/*
 * Saves the docking layout of a set of contents to an XML file and restores it. Writing emits
 * three sections in fixed order: Contents with each content's dock state and dock path, then
 * Panels from the dock index manager, then Tabs with the active tab of each group. Reading walks
 * the same sections in that order with a forward-only reader and refills the shared panel and tab
 * collections in place. It then copies each parsed content layout onto the existing content at the
 * same position. The public methods check the drive or file first and return false without
 * touching anything when that check fails.
 */
namespace Fit.Windows.Presentation.Controls.Docking
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    
    /// <summary>
    /// 레이아웃 저장 및 로드
    /// </summary>
    internal class DockingLayoutXMLManager
    {
        /// <summary>
        /// The three fields hold the same list and manager objects the caller passed. The ref
        /// parameters are only read, so ReadLayout's Clear and Add calls change the caller's
        /// objects directly.
        /// </summary>
        private readonly List<ActivateTabIndex> activateTabIndexList;

        private readonly List<DockingContent> dockableContents;

        private readonly DockIndexManager dockIndexManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="DockingLayoutXMLManager" /> class.
        /// </summary>
        /// <param name="dockableContents">The dockable contents.</param>
        /// <param name="dockIndexManager">The dock index manager.</param>
        /// <param name="activateTabIndexList">The activate tab index list.</param>
        public DockingLayoutXMLManager(ref List<DockingContent> dockableContents, ref DockIndexManager dockIndexManager, ref List<ActivateTabIndex> activateTabIndexList)
        {
            this.dockIndexManager = dockIndexManager;
            this.dockableContents = dockableContents;
            this.activateTabIndexList = activateTabIndexList;
        }

        #region 레이아웃 XML 파일 쓰기

        /// <summary>
        /// 레이아웃을 적용합니다.
        /// </summary>
        /// <param name="writer">The writer.</param>
        /// <returns>성공 여부</returns>
        private bool WriteLayout(XmlTextWriter writer)
        {
            // Never set to false here; a write failure surfaces as an exception from the writer.
            bool isSucceeded = true;

            writer.Formatting = Formatting.Indented;
            // Declares the document standalone.
            writer.WriteStartDocument(true);
            writer.WriteStartElement("DockingLayout");
            
            #region 컨텐츠 쓰기

            writer.WriteStartElement("Contents");
            
            // ID is just the position in dockableContents; the reader ignores it and matches
            // contents by the order of Content elements.
            int i = 0;
            foreach (DockingContent dockableContent in this.dockableContents)
            {
                writer.WriteStartElement("Content");
                
                writer.WriteElementString("ID", i.ToString());
                // Title is written but ReadLayout never reads it back, so renaming a content does
                // not affect restore.
                writer.WriteElementString("Title", dockableContent.Title);
                // Location and Size are written in the invariant culture, so they parse back with
                // the comma split used in GetSizeFromString and GetLocationFromString.
                writer.WriteElementString("Show", dockableContent.DockingLayout.Show.ToString());
                writer.WriteElementString("Dock", dockableContent.DockingLayout.Dock.ToString());
                writer.WriteElementString("DockType", dockableContent.DockingLayout.DockingType.ToString());
                writer.WriteElementString("Location", dockableContent.DockingLayout.Location.ToString(CultureInfo.InvariantCulture));
                writer.WriteElementString("Size", dockableContent.DockingLayout.Size.ToString(CultureInfo.InvariantCulture));
                // Tab_ID, TabGroup_ID and Panel_ID carry TabIndex, TabGroupIndex and Sequence; the
                // reader maps them back by these element names.
                writer.WriteElementString("Tab_ID", dockableContent.DockingLayout.TabIndex.ToString());
                writer.WriteElementString("TabGroup_ID", dockableContent.DockingLayout.TabGroupIndex.ToString());
                writer.WriteElementString("Panel_ID", dockableContent.DockingLayout.Sequence.ToString());

                // The direct Dock element above is the content's own dock side, while the Dock
                // elements inside DockLevel form DockPath. The reader tells them apart only by the
                // DockLevel nesting.
                writer.WriteStartElement("DockLevel");
                foreach (Dock dock in dockableContent.DockingLayout.DockPath)
                {
                    writer.WriteElementString("Dock", dock.ToString());
                }
                // A self-closing DockLevel would give the reader no end tag. Its inner loop would
                // then run on to the Content end tag and swallow it, so contentID would never
                // advance.
                writer.WriteFullEndElement();

                writer.WriteFullEndElement();
                
                i++;
            }
            writer.WriteFullEndElement();

            #endregion

            #region 패널 쓰기
            
            writer.WriteStartElement("Panels");
            // One Panel is written per OrderItem in the manager's enumeration order: Sequence
            // becomes ID, and Order becomes Dock_ID.
            foreach (OrderItem item in this.dockIndexManager)
            {
                writer.WriteStartElement("Panel");

                writer.WriteElementString("ID", item.Sequence.ToString());
                writer.WriteElementString("Dock_ID", item.Order.ToString());
                // Panel Size uses the same invariant "w,h" text as content sizes, so
                // GetSizeFromString parses both.
                writer.WriteElementString("Size", item.Size.ToString(CultureInfo.InvariantCulture));

                writer.WriteFullEndElement();
            }
            writer.WriteFullEndElement();
            
            #endregion

            #region 탭 쓰기
            
            writer.WriteStartElement("Tabs");
            
            // One Tab is written per active-tab entry, with its panel sequence, active tab index
            // and its own dock path.
            foreach (ActivateTabIndex item in this.activateTabIndexList)
            {
                writer.WriteStartElement("Tab");
                writer.WriteElementString("Panel_ID", item.Sequence.ToString());
                writer.WriteElementString("ActiveIndex", item.TabIndex.ToString());

                writer.WriteStartElement("DockLevel");
                foreach (Dock dock in item.DockPath)
                {
                    writer.WriteElementString("Dock", dock.ToString());
                }
                writer.WriteFullEndElement();

                writer.WriteFullEndElement();
            }
            writer.WriteFullEndElement();
            
            #endregion

            writer.WriteFullEndElement();

            return isSucceeded;
        }

        #endregion

        #region 레이아웃 XML 파일 읽기

        /// <summary>
        /// 레이아웃을 적용합니다.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <returns>성공 여부</returns>
        private bool ReadLayout(XmlReader reader)
        {
            // As with writing, never set to false; malformed XML throws from the reader instead.
            bool isSucceeded = true;

            // Parsed layouts are keyed by their position among Content elements, counted by the
            // Content end tags.
            Dictionary<int, DockingLayout> dockLayoutList = new Dictionary<int, DockingLayout>();
            int contentID = 0;
            
            #region 컨텐츠 읽기

            while (reader.Read())
            {
                if (reader.NodeType.Equals(XmlNodeType.Element))
                {
                    if (reader.LocalName.Equals("Content"))
                    {
                        // Each Content element starts a fresh layout under the current index, and
                        // the field elements that follow fill it.
                        dockLayoutList.Add(contentID, new DockingLayout());
                    }
                    else if (reader.LocalName.Equals("Show"))
                    {
                        // Field elements index dockLayoutList with contentID, so a field outside
                        // any Content element throws KeyNotFoundException.
                        dockLayoutList[contentID].Show = GetBoolFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Dock"))
                    {
                        // Only a direct Dock child reaches here; Dock elements under DockLevel are
                        // consumed by the inner loop below.
                        dockLayoutList[contentID].Dock = GetDockFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("DockType"))
                    {
                        dockLayoutList[contentID].DockingType = GetDockTypeFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Location"))
                    {
                        dockLayoutList[contentID].Location = GetLocationFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Size"))
                    {
                        // Within Contents, Size is the content's size; the Panels loop has its own
                        // Size elements.
                        dockLayoutList[contentID].Size = GetSizeFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Panel_ID"))
                    {
                        dockLayoutList[contentID].Sequence = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Tab_ID"))
                    {
                        dockLayoutList[contentID].TabIndex = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("TabGroup_ID"))
                    {
                        dockLayoutList[contentID].TabGroupIndex = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("DockLevel"))
                    {
                        // Reads Dock children until the first end tag, which is DockLevel's own;
                        // the writer always writes that end tag, even for an empty path.
                        while (reader.Read())
                        {
                            if (reader.NodeType.Equals(XmlNodeType.Element))
                            {
                                if (reader.LocalName.Equals("Dock"))
                                {
                                    dockLayoutList[contentID].DockPath.Add(GetDockFromString(reader.ReadString()));
                                }
                            }
                            else if (reader.NodeType.Equals(XmlNodeType.EndElement))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (reader.NodeType.Equals(XmlNodeType.EndElement))
                {
                    if (reader.LocalName.Equals("Content"))
                    {
                        // The index advances only at a Content end tag, so each content's fields
                        // must lie inside its own element.
                        contentID++;
                    }
                    else if (reader.LocalName.Equals("Contents"))
                    {
                        // Stops at the Contents end tag so the Panels and Tabs sections, which
                        // reuse ID, Size and Panel_ID, are left for the next loops.
                        break;
                    }
                }
            }

            #endregion

            #region 패널 읽기

            // The manager is emptied before reading, even if the file holds no panels.
            this.dockIndexManager.Clear();
            int panelID = 0;
            while (reader.Read())
            {
                if (reader.NodeType.Equals(XmlNodeType.Element))
                {
                    if (reader.LocalName.Equals("ID"))
                    {
                        // Each ID starts a new OrderItem with order 0. The Dock_ID and Size that
                        // follow are written to the entry found by that last ID, so they must come
                        // after their ID.
                        panelID = GetIntFromString(reader.ReadString());
                        this.dockIndexManager.Add(new OrderItem(panelID, 0));
                    }
                    else if (reader.LocalName.Equals("Dock_ID"))
                    {
                        this.dockIndexManager[panelID].Order = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("Size"))
                    {
                        this.dockIndexManager[panelID].Size = GetSizeFromString(reader.ReadString());
                    }
                }
                else if (reader.LocalName.Equals("Panels") && reader.NodeType.Equals(XmlNodeType.EndElement))
                {
                    // Ends at the Panels end tag, leaving the reader positioned for the Tabs
                    // section.
                    break;
                }
            }

            #endregion

            #region 탭 읽기

            // Tab entries are rebuilt from scratch, like the panels.
            this.activateTabIndexList.Clear();
            int tabCount = 0;
            while (reader.Read())
            {
                if (reader.NodeType.Equals(XmlNodeType.Element))
                {
                    if (reader.LocalName.Equals("Tab"))
                    {
                        // This placeholder entry is filled by the Panel_ID, ActiveIndex and
                        // DockLevel elements that follow; tabCount moves to the next entry at the
                        // Tab end tag.
                        this.activateTabIndexList.Add(new ActivateTabIndex(0, 0, null));
                    }
                    else if (reader.LocalName.Equals("Panel_ID"))
                    {
                        // Here Panel_ID is the tab's panel sequence, not a content's, because the
                        // Contents loop has already stopped.
                        this.activateTabIndexList[tabCount].Sequence = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("ActiveIndex"))
                    {
                        this.activateTabIndexList[tabCount].TabIndex = GetIntFromString(reader.ReadString());
                    }
                    else if (reader.LocalName.Equals("DockLevel"))
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType.Equals(XmlNodeType.Element))
                            {
                                if (reader.LocalName.Equals("Dock"))
                                {
                                    this.activateTabIndexList[tabCount].DockPath.Add(GetDockFromString(reader.ReadString()));
                                }
                            }
                            else if (reader.NodeType.Equals(XmlNodeType.EndElement))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (reader.NodeType.Equals(XmlNodeType.EndElement))
                {
                    if (reader.LocalName.Equals("Tab"))
                    {
                        tabCount++;
                    }
                    else if (reader.LocalName.Equals("Tabs"))
                    {
                        break;
                    }
                }
            }

            #endregion

            // Layouts are applied by position. With three contents and two Content elements in the
            // file, the third keeps its current layout; extra elements in the file are ignored.
            for (int i = 0; i < this.dockableContents.Count; i++)
            {
                if (dockLayoutList.Count > i)
                {
                    this.dockableContents[i].DockingLayout.Dock = dockLayoutList[i].Dock;
                    this.dockableContents[i].DockingLayout.DockingType = dockLayoutList[i].DockingType;
                    this.dockableContents[i].DockingLayout.Sequence = dockLayoutList[i].Sequence;
                    this.dockableContents[i].DockingLayout.Show = dockLayoutList[i].Show;
                    this.dockableContents[i].DockingLayout.Size = dockLayoutList[i].Size;
                    this.dockableContents[i].DockingLayout.Location = dockLayoutList[i].Location;
                    this.dockableContents[i].DockingLayout.TabGroupIndex = dockLayoutList[i].TabGroupIndex;
                    this.dockableContents[i].DockingLayout.TabIndex = dockLayoutList[i].TabIndex;

                    // DockPath is cleared and refilled rather than replaced, so the existing list
                    // object stays in use.
                    this.dockableContents[i].DockingLayout.DockPath.Clear();
                    foreach (Dock dock in dockLayoutList[i].DockPath)
                    {
                        this.dockableContents[i].DockingLayout.DockPath.Add(dock);
                    }
                }
            }

            return isSucceeded;
        }

        /// <summary>
        /// 불값으로 컨버팅한 값을 반환합니다.
        /// </summary>
        /// <param name="boolString">bool형식의 문자열</param>
        /// <returns>bool 값</returns>
        private static bool GetBoolFromString(string boolString)
        {
            bool val;

            // A failed parse leaves false: "True" or "true" gives true, while "yes" gives false.
            bool.TryParse(boolString, out val);

            return val;
        }

        /// <summary>
        /// 숫자로 컨버팅한 값을 반환합니다.
        /// </summary>
        /// <param name="intString">int형식의 문자열</param>
        /// <returns>int 값</returns>
        private static int GetIntFromString(string intString)
        {
            int val;

            // Text that cannot be parsed gives 0.
            int.TryParse(intString, out val);

            return val;
        }

        /// <summary>
        /// 크기로 컨버팅한 값을 반환합니다.
        /// </summary>
        /// <param name="sizeString">자료형이 문자열의 Size값</param>
        /// <returns>Size값</returns>
        private static Size GetSizeFromString(string sizeString)
        {
            double width = 0.0;
            double height = 0.0;

            // Expects "width,height" as written with the invariant culture; for example, "300,200"
            // gives 300 by 200.
            string[] sizeArray = sizeString.Split(',');
            if (sizeArray.Length.Equals(2))
            {
                double.TryParse(sizeArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out width);
                double.TryParse(sizeArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out height);
            }

            // Each dimension falls back to Constants.DefaultSize on its own when missing,
            // malformed or not positive. "300" alone splits into one part, so both sides take the
            // default, as does the text "Empty".
            if (width <= 0)
            {
                width = Constants.DefaultSize.Width;
            }

            if (height <= 0)
            {
                height = Constants.DefaultSize.Height;
            }

            return new Size(width, height);
        }

        /// <summary>
        /// 위치값으로 컨버팅한 값을 반환합니다.
        /// </summary>
        /// <param name="locationString">자료형이 문자열의 위치값</param>
        /// <returns>Point값</returns>
        private static Point GetLocationFromString(string locationString)
        {
            double x = 0.0;
            double y = 0.0;

            // Uses the same "x,y" format, but malformed text yields (0,0) with no default.
            string[] locationArray = locationString.Split(',');
            if (locationArray.Length.Equals(2))
            {
                double.TryParse(locationArray[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                double.TryParse(locationArray[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            }

            return new Point(x, y);
        }

        /// <summary>
        /// 도킹 타입으로 변환합니다.
        /// </summary>
        /// <param name="docktypeString">도킹타입 문자열</param>
        /// <returns>도킹타입</returns>
        private static DockingType GetDockTypeFromString(string docktypeString)
        {
            // Matches the enum names exactly and case-sensitively; any other text gives UnKnown.
            DockingType docktype = DockingType.UnKnown;

            if (docktypeString.Equals(DockingType.Visible.ToString()))
            {
                docktype = DockingType.Visible;
            }
            else if (docktypeString.Equals(DockingType.AutoHidden.ToString()))
            {
                docktype = DockingType.AutoHidden;
            }
            else if (docktypeString.Equals(DockingType.Floating.ToString()))
            {
                docktype = DockingType.Floating;
            }
            else if (docktypeString.Equals(DockingType.Document.ToString()))
            {
                docktype = DockingType.Document;
            }

            return docktype;
        }

        /// <summary>
        /// 도킹 위치로 변환합니다.
        /// </summary>
        /// <param name="dockString">도킹 위치</param>
        /// <returns>도킹 위치</returns>
        private static Dock GetDockFromString(string dockString)
        {
            // Left is the default, so both "Left" and any unrecognised text give Left.
            Dock dockType = Dock.Left;

            if (dockString.Equals(Dock.Right.ToString()))
            {
                dockType = Dock.Right;
            }
            else if (dockString.Equals(Dock.Top.ToString()))
            {
                dockType = Dock.Top;
            }
            else if (dockString.Equals(Dock.Bottom.ToString()))
            {
                dockType = Dock.Bottom;
            }

            return dockType;
        }

        #endregion

        #region 공개 함수 Methods

        /// <summary>
        /// XML 파일에 저장합니다.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <returns>
        /// True if no error occurred, otherwise false.
        /// </returns>
        public bool WriteLayout(string filepath)
        {
            bool isSucceeded = false;

            // Succeeds only if some drive's root name matches the path root, ignoring case, and
            // that drive is ready. "C:\layouts\a.xml" has root "C:\", which matches drive C:\; a
            // relative path matches no drive, so nothing is written.
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.Name.ToUpper().Equals(Path.GetPathRoot(filepath).ToUpper()))
                {
                    isSucceeded = drive.IsReady;
                }
            }

            // A missing directory is created; if creation throws, the method returns false.
            if (isSucceeded && !Directory.Exists(Path.GetDirectoryName(filepath)))
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                }
                catch (Exception)
                {
                    isSucceeded = false;
                }
            }

            if (isSucceeded)
            {
                // The writer creates the file or overwrites an existing one, in UTF-8.
                XmlTextWriter writer = new XmlTextWriter(filepath, Encoding.UTF8);
                isSucceeded = this.WriteLayout(writer);

                writer.Close();
            }

            return isSucceeded;
        }

        /// <summary>
        /// XML 파일을 읽습니다.
        /// </summary>
        /// <param name="filepath">파일 경로</param>
        /// <returns>True if no error occurred, otherwise false.</returns>
        public bool ReadLayout(string filepath)
        {
            bool isSucceeded = true;

            // A missing file returns false before any collection is cleared.
            if (!File.Exists(filepath))
            {
                isSucceeded = false;
            }

            if (isSucceeded)
            {
                XmlTextReader reader = new XmlTextReader(filepath);
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched.
                reader.XmlResolver = null;
                isSucceeded = this.ReadLayout(reader);

                reader.Close();
            }

            return isSucceeded;
        }

        #endregion
    }
}
