namespace BriteFen {
    using System;
    
    
    public partial class PTool_Params : System.Windows.Forms.Form {
        /// <summary>
        /// Shows m_FocusItem on a tab page of its own, one grid row for each value, in the order
        /// and the format in which UpdateItemDetail reads them back: rows 0 and 1 are the console
        /// and log flags, then come the item's own values. Min and Max tell
        /// dataGridView_CellEndEdit how to take a typed value: "False"/"True" a flag, a Max of
        /// "FFFF" four hex digits, ".00" a decimal number, "N/A" any text, "xml", "bin", "wif" or
        /// "txt" in Min a file chosen with a double-click, plain numbers an integer range. Fields
        /// whose use the sources do not tell are named "Parameter N" (a number) or "Option N" (a
        /// flag), N counting the fields of the string value from 1.
        /// </summary>
        private void getItemDetail()
        {
            int index;
            string xmlType;
            string xmlName;
            string strValue;
            string[] fields;
            string text;
            string value1;
            string value2;
            double lowLimit;
            double highLimit;
            System.Windows.Forms.TabPage page;

            xmlType = m_FocusItem.getXmlTestType();
            xmlName = m_FocusItem.getXmlTestName();
            // Every branch below tests the number getTestIndex returns for the item's type and
            // name. UpdateItemDetail tests the same numbers, so both methods must give each number
            // the same rows.
            index = getTestIndex( xmlType, xmlName);
            // UpdateItemDetail leaves the mask items (9008 to 9010) without a string value.
            strValue = m_FocusItem.getStrValue() ?? "";
            // Splitting always yields at least one field, and an empty value yields one empty
            // field. Field 0 is therefore never missing, and a default given for field 0 is never
            // used. Fields from index 1 on take their defaults when the value is short.
            fields = strValue.Split(';');
            // Both limits are doubles. Branches that show whole numbers cast them to int, which
            // drops any fraction, so 12.7 shows as 12.
            lowLimit = m_FocusItem.getLowLimit();
            highLimit = m_FocusItem.getHighLimit();

            // The grid of the previous item goes with its page, so setItemDetail makes a new one.
            while (tabControl1.Controls.Count > 0)
                tabControl1.Controls[0].Dispose();
            // Every slot is set to null, so no index still points at a grid that was disposed with
            // its page.
            Array.Clear(arrayDGV, 0, arrayDGV.Length);
            // This is the only page, so SelectedIndex becomes 0 and UpdateItemDetail reads
            // arrayDGV[0].
            page = new System.Windows.Forms.TabPage(xmlName);
            tabControl1.Controls.Add(page);
            tabControl1.SelectedTab = page;

            // bool.ToString gives exactly "True" or "False", the text UpdateItemDetail compares
            // with "True".
            setItemDetail("Enable Console", m_FocusItem.enConsole.ToString(), "False", "True");
            setItemDetail("Enable Log", m_FocusItem.enLog.ToString(), "False", "True");

            // These four share rows 2 and 3. UpdateItemDetail writes row 2 to the high limit and
            // row 3 to the low limit, in the order shown here.
            if ((index == 1000) || (index == 1001) || (index == 8000) || (index == 8001))
            {
                // The low limit is the PID and the high limit the VID, as in getPIDVID.
                setItemDetail("VID (HEX)", ((int)highLimit).ToString("X4"), "0000", "FFFF");
                // X4 pads to at least four hex digits, so a PID of 1234 shows as 04D2. A value
                // above FFFF shows more digits.
                setItemDetail("PID (HEX)", ((int)lowLimit).ToString("X4"), "0000", "FFFF");
                if (index == 1001)
                {
                    // For 1001 the CS limit holds the bridge PID. UpdateItemDetail reads row 4
                    // back as hex into setCSLimit.
                    setItemDetail("PID Bridge (HEX)", m_FocusItem.CSLimit.ToString("X4"), "0000", "FFFF");
                    // The Debug PID is the whole string value, in decimal. UpdateItemDetail writes
                    // it alone with no separator.
                    setItemDetail("Debug PID", getField(fields, 0, "0"), "0", "65535");
                }
                else if (index == 8000)
                {
                    // For 8000 the whole string value is this one flag, "1" or "0".
                    setItemDetail("Option 1", getFlag(fields, 0), "False", "True");
                }
            }
            else if (index == 2000)
            {
                // UpdateItemDetail joins the two texts as they are and then the two numbers as
                // eight hex digits each, so the numbers are the last 16 characters.
                text = strValue;
                value1 = "0";
                value2 = "0";
                // A value shorter than 16 characters is taken as text only, and both numbers show
                // as 0.
                if (strValue.Length >= 16)
                {
                    text = strValue.Substring(0, strValue.Length - 16);
                    value1 = ((int)Module1.HexStr0x2Int(strValue.Substring(strValue.Length - 16, 8))).ToString();
                    value2 = ((int)Module1.HexStr0x2Int(strValue.Substring(strValue.Length - 8))).ToString();
                }
                // Text 1 takes only the first character and Text 2 the rest, so "ABC" shows as "A"
                // and "BC". An empty text gives two empty rows.
                setItemDetail("FWID Text 1", text.Substring(0, Math.Min(1, text.Length)), "N/A", "N/A");
                setItemDetail("FWID Text 2", text.Substring(Math.Min(1, text.Length)), "N/A", "N/A");
                // The full int range, which fits in the eight hex digits UpdateItemDetail writes;
                // X8 of -1 is FFFFFFFF.
                setItemDetail("FWID Value 1", value1, "-2147483648", "2147483647");
                setItemDetail("FWID Value 2", value2, "-2147483648", "2147483647");
            }
            else if (index == 2002)
            {
                // The low limit shown as hex. UpdateItemDetail reads row 2 back through
                // HexStr0x2Int; the high limit and the string value are fixed.
                setItemDetail("AUTOCAL_GEN_CONF (HEX)", ((int)lowLimit).ToString("X4"), "0000", "FFFF");
            }
            else if (index == 2200)
            {
                // The fields of BarCodeInfo, in the order of its members.
                setItemDetail("Bar Code Length", getField(fields, 0, "0"), "0", "255");
                // These four are 0/1 integers, not flags. UpdateItemDetail writes every row of
                // this branch back exactly as typed, joined by ';'.
                setItemDetail("Use Countdown", getField(fields, 1, "0"), "0", "1");
                setItemDetail("Program as Touch SN", getField(fields, 2, "0"), "0", "1");
                setItemDetail("Program as System SN", getField(fields, 3, "0"), "0", "1");
                setItemDetail("Program as Key SN", getField(fields, 4, "0"), "0", "1");
            }
            else if ((index == 3000) || (index == 3001) || (index == 3100) || (index == 3101) || (index == 3200) || (index == 3201)
                || (index == 3300) || (index == 3301) || (index == 3302) || (index == 3303))
            {
                // For 3300 and 3301, rows 2 to 9 hold eight limits, and 3301 adds Dot Number Limit
                // in row 10, so the fields start at row 10 or 11. 3302 and 3303 use rows 2 and 3,
                // and the rest use Low and High Limit there. UpdateItemDetail counts to the first
                // field row the same way, so the four field rows must directly follow the limit
                // rows, in this order.
                if ((index == 3300) || (index == 3301))
                {
                    setItemDetail("CS Limit", m_FocusItem.CSLimit.ToString(), "0", "65535");
                    setItemDetail("CD Limit", m_FocusItem.CDLimit.ToString(), "0", "65535");
                    setItemDetail("CS Edge Limit", m_FocusItem.CSEdgeLimit.ToString(), "0", "65535");
                    setItemDetail("CD Edge Limit", m_FocusItem.CDEdgeLimit.ToString(), "0", "65535");
                    setItemDetail("IC Edge Channel 0", m_FocusItem.ICEdgeChannel0.ToString(), "0", "65535");
                    setItemDetail("IC Edge Channel 1", m_FocusItem.ICEdgeChannel1.ToString(), "0", "65535");
                    setItemDetail("IC Edge Channel 2", m_FocusItem.ICEdgeChannel2.ToString(), "0", "65535");
                    setItemDetail("IC Edge Limit", m_FocusItem.ICEdgeLimit.ToString(), "0", "65535");
                    if (index == 3301)
                        setItemDetail("Dot Number Limit", m_FocusItem.DotNumLimit.ToString(), "0", "65535");
                }
                else if (index == 3302)
                {
                    setItemDetail("Limit", m_FocusItem.Limit.ToString(), "0", "65535");
                    setItemDetail("CD Edge Limit", m_FocusItem.CDEdgeLimit.ToString(), "0", "65535");
                }
                else if (index == 3303)
                {
                    setItemDetail("Limit", m_FocusItem.Limit.ToString(), "0", "65535");
                    setItemDetail("Drive Number Limit", m_FocusItem.DriveNumLimit.ToString(), "0", "65535");
                }
                else
                {
                    // For 3000 to 3201, UpdateItemDetail reads these limits from rows 2 and 3 and
                    // the four fields from rows 4 to 7 directly.
                    setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                    setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                }

                // OpenShort keeps a channel mode, a show-matrix flag, a save-raw-data flag and a
                // method option of its own.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Channel Mode", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Show Matrix", getFlag(fields, 2), "False", "True");
                setItemDetail("Save Raw Data", getFlag(fields, 3), "False", "True");
                // Only 3302 has a fifth field. UpdateItemDetail reads it from the row after Save
                // Raw Data.
                if (index == 3302)
                    setItemDetail("Method Option", getField(fields, 4, "0"), "0", "65535");
            }
            else if ((index == 4000) || (index == 4100) || (index == 4001) || (index == 4101))
            {
                // The Min tests show only the low limit and the Max tests only the high limit.
                // UpdateItemDetail sets the limit that is not shown to 0.
                if ((index == 4000) || (index == 4100))
                    setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                else
                    setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");

                // NoiseTest keeps a channel mode and a save-raw-data flag of its own.
                setItemDetail("Channel Mode", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Save Raw Data", getFlag(fields, 1), "False", "True");
                // For 4000, fields 3 to 6 default to "N/A". A value with only two fields is
                // therefore saved back with the text N/A in fields 3 to 6 unless they are edited.
                if (index == 4000)
                {
                    // These default to "N/A".
                    setItemDetail("Parameter 3", getField(fields, 2, "N/A"), "N/A", "N/A");
                    setItemDetail("Parameter 4", getField(fields, 3, "N/A"), "N/A", "N/A");
                    setItemDetail("Parameter 5", getField(fields, 4, "N/A"), "N/A", "N/A");
                    setItemDetail("Parameter 6", getField(fields, 5, "N/A"), "N/A", "N/A");
                }
                else if ((index == 4001) || (index == 4101))
                {
                    // For 4001 and 4101 the IC nodes follow the two fields in rows 5 and 6. They
                    // are saved through their own setters, not in the string value.
                    setItemDetail("IC Node 0 (HEX)", m_FocusItem.ICNode0.ToString("X4"), "0000", "FFFF");
                    setItemDetail("IC Node 1 (HEX)", m_FocusItem.ICNode1.ToString("X4"), "0000", "FFFF");
                }
            }
            else if (index == 5000)
            {
                // A low limit of 2 makes SetupConfig update only part of the configuration.
                setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "2");
                // "xml" in Min makes this row a file chosen with a double-click. The whole string
                // value is the file name, unsplit, so a ';' in the path stays part of it.
                setItemDetail("XMLS File", strValue, "xml", "xmls");
            }
            else if (index == 5001)
            {
                // Shown as flags: any non-zero limit reads as True and is saved back as 1.
                setItemDetail("Low Limit", (lowLimit != 0).ToString(), "False", "True");
                setItemDetail("High Limit", (highLimit != 0).ToString(), "False", "True");
                setItemDetail("XMLS File", strValue, "xml", "xmls");
            }
            else if (index == 5002)
            {
                // Only the low limit is shown. UpdateItemDetail leaves the high limit and the
                // string value as they were.
                setItemDetail("Enable HID", (lowLimit != 0).ToString(), "False", "True");
            }
            else if (index == 5006)
            {
                setItemDetail("XMLS File", strValue, "xml", "xmls");
            }
            else if (index == 6000)
            {
                // ProgFlash reads the low limit and field 1 as these two options.
                setItemDetail("Erase Config", (lowLimit != 0).ToString(), "False", "True");
                setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                // Field 0 is the firmware file and field 1 the flag below. A file name containing
                // ';' would be split across them.
                setItemDetail("Firmware File", getField(fields, 0, "0"), "bin", "-");
                // UpdateItemDetail swallows a failed read of this row; the string value then holds
                // the file alone.
                setItemDetail("Force Write All Sections", getFlag(fields, 1), "False", "True");
            }
            else if (index == 6002)
            {
                // Unlike 6000, 6002 shows its high limit as a flag and saves it as 1 or 0.
                setItemDetail("Erase Config", (lowLimit != 0).ToString(), "False", "True");
                setItemDetail("High Limit", (highLimit != 0).ToString(), "False", "True");
                setItemDetail("WIF File", getField(fields, 0, "0"), "wif", "N/A");
                setItemDetail("Option 2", getFlag(fields, 1), "False", "True");
            }
            else if (index == 6001)
            {
                // The compare items take the whole string value as the file name, with no split.
                setItemDetail("Firmware File", strValue, "bin", "-");
            }
            else if (index == 6003)
            {
                setItemDetail("WIF File", strValue, "wif", "N/A");
            }
            else if (index == 6100)
            {
                setItemDetail("Low Limit", (lowLimit != 0).ToString(), "False", "True");
                setItemDetail("Bridge Firmware File", strValue, "bin", "-");
            }
            else if (index == 6101)
            {
                setItemDetail("Bridge Firmware File", strValue, "bin", "-");
            }
            else if (index == 6103)
            {
                // Any text; the whole string value is saved as typed.
                setItemDetail("Bridge Firmware CRC", strValue, "N/A", "N/A");
            }
            else if (index == 7000)
            {
                // The DrawBar rows follow the fields one for one from row 2. Numbers are written
                // back as typed, and flags as 1 or 0.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Parameter 3", getField(fields, 2, "0"), "0", "65535");
                setItemDetail("Option 4", getFlag(fields, 3), "False", "True");
            }
            else if (index == 7001)
            {
                // Eleven fields in rows 2 to 12; fields 4 and 9 are flags.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Parameter 3", getField(fields, 2, "0"), "0", "65535");
                setItemDetail("Option 4", getFlag(fields, 3), "False", "True");
                setItemDetail("Parameter 5", getField(fields, 4, "0"), "0", "65535");
                setItemDetail("Parameter 6", getField(fields, 5, "0"), "0", "65535");
                setItemDetail("Parameter 7", getField(fields, 6, "0"), "0", "65535");
                setItemDetail("Parameter 8", getField(fields, 7, "0"), "0", "65535");
                setItemDetail("Option 9", getFlag(fields, 8), "False", "True");
                setItemDetail("Parameter 10", getField(fields, 9, "0"), "0", "65535");
                setItemDetail("Parameter 11", getField(fields, 10, "0"), "0", "65535");
            }
            else if (index == 7002)
            {
                // Ten fields in rows 2 to 11; fields 4, 6 and 8 are flags.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Parameter 3", getField(fields, 2, "0"), "0", "65535");
                setItemDetail("Option 4", getFlag(fields, 3), "False", "True");
                setItemDetail("Parameter 5", getField(fields, 4, "0"), "0", "65535");
                setItemDetail("Option 6", getFlag(fields, 5), "False", "True");
                setItemDetail("Parameter 7", getField(fields, 6, "0"), "0", "65535");
                setItemDetail("Option 8", getFlag(fields, 7), "False", "True");
                setItemDetail("Parameter 9", getField(fields, 8, "0"), "0", "65535");
                setItemDetail("Parameter 10", getField(fields, 9, "0"), "0", "65535");
            }
            else if ((index == 7003) || (index == 7004))
            {
                // 7003 has five fields and 7004 four. UpdateItemDetail reads the Option 5 row, row
                // 6, only for 7003.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Option 3", getFlag(fields, 2), "False", "True");
                setItemDetail("Parameter 4", getField(fields, 3, "0"), "0", "65535");
                if (index == 7003)
                    setItemDetail("Option 5", getFlag(fields, 4), "False", "True");
            }
            else if (index == 7005)
            {
                // Eleven fields in rows 2 to 12; field 3 and fields 7 to 11 are flags.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Option 3", getFlag(fields, 2), "False", "True");
                setItemDetail("Parameter 4", getField(fields, 3, "0"), "0", "65535");
                setItemDetail("Parameter 5", getField(fields, 4, "0"), "0", "65535");
                setItemDetail("Parameter 6", getField(fields, 5, "0"), "0", "65535");
                setItemDetail("Option 7", getFlag(fields, 6), "False", "True");
                setItemDetail("Option 8", getFlag(fields, 7), "False", "True");
                setItemDetail("Option 9", getFlag(fields, 8), "False", "True");
                setItemDetail("Option 10", getFlag(fields, 9), "False", "True");
                setItemDetail("Option 11", getFlag(fields, 10), "False", "True");
            }
            else if (index == 9000)
            {
                // TouchPanel.Calibration: a high limit above 0 runs the automatic calibration
                // alone, a low limit above 0 runs it and saves the image.
                setItemDetail("Auto Calibration", (lowLimit != 0).ToString(), "False", "True");
                setItemDetail("Auto Calibration Only", (highLimit != 0).ToString(), "False", "True");
            }
            else if (index == 9001)
            {
                // TouchPanel.ShowTouchInfo reads the limits and the value as these settings.
                setItemDetail("Jet Color", (lowLimit != 0).ToString(), "False", "True");
                // Show Type is an integer high limit. Show Range is the whole string value and is
                // saved as typed, without parsing.
                setItemDetail("Show Type", ((int)highLimit).ToString(), "0", "65535");
                setItemDetail("Show Range", strValue, "0", "65535");
            }
            else if ((index == 9002) || (index == 9006))
            {
                // For 9006 the low limit is a frame count of at least 1, and an empty cell saves
                // as 1. For 9002 an empty cell saves as 0.
                if (index == 9006)
                    setItemDetail("No. of Frames", ((int)lowLimit).ToString(), "1", "65535");
                else
                    setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                if (index == 9006)
                {
                    // Only 9006 shows a high limit and a string value. 9002 saves its high limit
                    // as 0 and its string value as "0".
                    setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                    setItemDetail("Parameter 1", strValue, "N/A", "N/A");
                }
            }
            else if ((index == 9003) || (index == 9005))
            {
                // The fields as TouchPanel reads them for Show Gaussian and Show Ref Image.
                if (index == 9003)
                    setItemDetail("Show Type", ((int)highLimit).ToString(), "0", "65535");
                // UpdateItemDetail joins these rows in order: rows 3 to 7 for 9003, and rows 2 to
                // 4 for 9005, which has no Show Type row.
                setItemDetail("Timeout (ms)", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Max Limit", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Min Limit", getField(fields, 2, "0"), "0", "65535");
                if (index == 9003)
                {
                    setItemDetail("Avg Limit", getField(fields, 3, "0"), "0", "65535");
                    setItemDetail("StdDev Limit", getField(fields, 4, "0"), "0", "65535");
                }
            }
            else if (index == 9004)
            {
                setItemDetail("DX", lowLimit.ToString(), "0.00", "100.00");
                setItemDetail("DY", highLimit.ToString(), "0.00", "100.00");
            }
            else if (index == 9007)
            {
                // One field in row 2. UpdateItemDetail fixes this item's limits at 15 and 1.
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
            }
            else if ((index == 1101) || (index == 1102))
            {
                // The panel size, as PanelShift.MeasureSpot reads the limits.
                setItemDetail("Panel Width (mm)", ((int)lowLimit).ToString(), "0", "65535");
                setItemDetail("Panel Height (mm)", ((int)highLimit).ToString(), "0", "65535");
                if (index == 1101)
                {
                    // The fields as PanelShift.startSequence reads them for Measure Spots.
                    setItemDetail("Spot Set", getField(fields, 0, "0"), "0", "65535");
                    // The four fields are in rows 4 to 7 and are written back as typed.
                    setItemDetail("Prepare Time", getField(fields, 1, "0"), "0", "65535");
                    setItemDetail("Auto Next", getField(fields, 2, "0"), "0", "65535");
                    setItemDetail("Parameter 4", getField(fields, 3, "0"), "0", "65535");
                }
                else
                {
                    // Row 4 is the point file, chosen by double-click because Min is "txt". Row 5
                    // is a flag saved as 1 or 0.
                    setItemDetail("Point File", getField(fields, 0, "0"), "txt", "-");
                    setItemDetail("Expand to 2 mm", getFlag(fields, 1), "False", "True");
                }
            }
            else if (index == 1103)
            {
                // Any non-zero low limit reads as True. UpdateItemDetail sets the high limit to 0
                // and the string value to "0".
                setItemDetail("Low Limit", (lowLimit != 0).ToString(), "False", "True");
            }
            else if (index == 2100)
            {
                // The fields as ShortCheck.CS_check reads them.
                setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                // There are sixteen rows, 2 to 17. When saving, an empty Sample Channel becomes 90
                // and an empty CS Tail 127, matching the defaults here. Other empty numbers become
                // 0, while the frames and channel mode rows are copied as typed.
                setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                // Frames run from 1 to 32 and default to 8 when the value has too few fields.
                setItemDetail("No. of Frames", getField(fields, 0, "8"), "1", "32");
                setItemDetail("Channel Mode", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Show Matrix", getFlag(fields, 2), "False", "True");
                // Sample Channel runs from 10 to 100 and defaults to 90.
                setItemDetail("Sample Channel", getField(fields, 3, "90"), "10", "100");
                setItemDetail("Save Data to Log", getFlag(fields, 4), "False", "True");
                // CS Head and CS Tail run from 0 to 127, and the tail defaults to 127.
                setItemDetail("CS Head", getField(fields, 5, "0"), "0", "127");
                setItemDetail("CS Tail", getField(fields, 6, "127"), "0", "127");
                setItemDetail("Low Limit 1", getField(fields, 7, "0"), "0", "65535");
                setItemDetail("High Limit 1", getField(fields, 8, "0"), "0", "65535");
                setItemDetail("Low Limit 2", getField(fields, 9, "0"), "0", "65535");
                setItemDetail("High Limit 2", getField(fields, 10, "0"), "0", "65535");
                setItemDetail("Do Calibration", getFlag(fields, 11), "False", "True");
                setItemDetail("Save Raw Data", getFlag(fields, 12), "False", "True");
                setItemDetail("Double Layer", getFlag(fields, 13), "False", "True");
            }
            else if (index == 2101)
            {
                // The fields as ShortCheck.CD_check_4points reads them.
                setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                // There is no low limit row here: UpdateItemDetail sets it to 0 and starts the
                // fields at row 3.
                setItemDetail("No. of Frames", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Channel Mode", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Show Matrix", getFlag(fields, 2), "False", "True");
                setItemDetail("Save Data to Log", getFlag(fields, 3), "False", "True");
                setItemDetail("CD Head", getField(fields, 4, "0"), "0", "65535");
                // An empty CD Tail saves as 79, the same as this default.
                setItemDetail("CD Tail", getField(fields, 5, "79"), "0", "65535");
                setItemDetail("CS Head", getField(fields, 6, "0"), "0", "65535");
                setItemDetail("CS Tail", getField(fields, 7, "0"), "0", "65535");
                setItemDetail("Edge Diff", getField(fields, 8, "0"), "0", "65535");
                setItemDetail("Edge Ratio", getField(fields, 9, "0"), "0", "65535");
                setItemDetail("Parameter 11", getField(fields, 10, "0"), "0", "65535");
                setItemDetail("Save Raw Data", getFlag(fields, 11), "False", "True");
            }
            else if ((index == 2102) || (index == 2103) || (index == 2105))
            {
                // The fields as ShortCheck reads them for the totem checks.
                setItemDetail("No. of Frames", getField(fields, 0, "8"), "1", "32");
                // UpdateItemDetail sets both limits of 2102, 2103 and 2105 to 0.
                setItemDetail("Save Data to Log", getFlag(fields, 1), "False", "True");
                setItemDetail("Save Raw Data", getFlag(fields, 2), "False", "True");
                setItemDetail("Mask Threshold", getField(fields, 3, "0"), "0", "65535");
                // Only 2102 has this fifth field, in row 6; an empty cell saves as 0.
                if (index == 2102)
                    setItemDetail("Totem Type (0: Full, 1: Small)", getField(fields, 4, "0"), "0", "1");
            }
            else if (index == 2106)
            {
                // UpdateItemDetail sets the high limit to 0.
                setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                setItemDetail("No. of Frames", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Save Data to Log", getFlag(fields, 1), "False", "True");
            }
            else if (index == 2107)
            {
                // The fields as ShortCheck's default value for this check names them.
                setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                setItemDetail("No. of Frames", getField(fields, 0, "8"), "1", "32");
                // Save Data to Log is a 0/1 integer here, not a flag, and it is written back as
                // typed.
                setItemDetail("Save Data to Log", getField(fields, 1, "0"), "0", "1");
                setItemDetail("Save Raw Data", getFlag(fields, 2), "False", "True");
                setItemDetail("Do Calibration", getFlag(fields, 3), "False", "True");
                // When saving, an empty Channel Size becomes 16 and an empty Diff 1000, the same
                // as these defaults.
                setItemDetail("Channel Size", getField(fields, 4, "16"), "0", "65535");
                setItemDetail("Diff", getField(fields, 5, "1000"), "0", "65535");
            }
            else if (index == 2108)
            {
                // UpdateItemDetail sets the high limit to 0.
                setItemDetail("Low Limit", ((int)lowLimit).ToString(), "0", "65535");
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Parameter 2", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Option 3", getFlag(fields, 2), "False", "True");
                setItemDetail("Option 4", getFlag(fields, 3), "False", "True");
                setItemDetail("Parameter 5", getField(fields, 4, "0"), "0", "65535");
                setItemDetail("Option 6", getFlag(fields, 5), "False", "True");
                setItemDetail("Option 7", getFlag(fields, 6), "False", "True");
            }
            else if (index == 2109)
            {
                // UpdateItemDetail sets both limits to 0.
                setItemDetail("No. of Frames", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("Save Data to Log", getFlag(fields, 1), "False", "True");
                setItemDetail("Cell Limit", getField(fields, 2, "0"), "0", "65535");
                setItemDetail("Save Raw Data", getFlag(fields, 3), "False", "True");
                setItemDetail("Count Limit", getField(fields, 4, "0"), "0", "65535");
            }
            else if (index == 2110)
            {
                // A decimal low limit. When saving, an empty high limit becomes 130.
                setItemDetail("Low Limit", lowLimit.ToString(), "0.00", "100.00");
                setItemDetail("High Limit", ((int)highLimit).ToString(), "0", "65535");
                setItemDetail("Parameter 1", getField(fields, 0, "0"), "0", "65535");
                setItemDetail("No. of Frames", getField(fields, 1, "0"), "0", "65535");
                setItemDetail("Save Data to Log", getFlag(fields, 2), "False", "True");
                setItemDetail("Save Raw Data", getFlag(fields, 3), "False", "True");
                setItemDetail("Do Calibration", getFlag(fields, 4), "False", "True");
                setItemDetail("Option 6", getFlag(fields, 5), "False", "True");
                setItemDetail("Option 7", getFlag(fields, 6), "False", "True");
                setItemDetail("Option 8", getFlag(fields, 7), "False", "True");
                setItemDetail("Parameter 9", getField(fields, 8, "0"), "0", "65535");
            }
        }

        /// <summary>
        /// Field p_Index of the item's string value, or p_Default when the value has fewer fields.
        /// </summary>
        private string getField(string[] p_Fields, int p_Index, string p_Default)
        {
            // A field that exists but is empty is returned as "", not as the default.
            if (p_Index < p_Fields.Length)
                return p_Fields[p_Index];
            return p_Default;
        }

        /// <summary>
        /// A flag field as the grid shows it; UpdateItemDetail writes "1" for "True" and "0" for
        /// "False".
        /// </summary>
        private string getFlag(string[] p_Fields, int p_Index)
        {
            // Any text other than "1", including an empty field, shows as False.
            return (getField(p_Fields, p_Index, "0") == "1").ToString();
        }

        private void UpdateItemDetail() {
            string fetchStr1, fetchStr2;
            int fetchInt;
            string xmlType;
            string xmlName;

            xmlType = null;
            xmlName = null;
            fetchStr1 = null;
            fetchStr2 = null;
            
            // Type and name are read once, before any branch renames the item. Every getTestIndex
            // below therefore sees the values the item had on entry.
            xmlType = m_FocusItem.getXmlTestType();
            xmlName = m_FocusItem.getXmlTestName();

            // The comparison is case-sensitive: any text other than "True", "true" included,
            // clears the flag.
            fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[0].Cells["Value"].Value.ToString();
            if (fetchStr1 == "True")
                m_FocusItem.setEnConsole(true);
            else
                m_FocusItem.setEnConsole(false);

            fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[1].Cells["Value"].Value.ToString();
            if (fetchStr1 == "True")
                m_FocusItem.setEnLog(true);
            else
                m_FocusItem.setEnLog(false);

            int index;
            double fetchLimit;
            double fetchLimit2;
            string appendText = null;
            string appendText2;
            // 1000 writes the VID in row 2 to the high limit and the PID in row 3 to the low
            // limit, matching getItemDetail.
            if ((getTestIndex( xmlType, xmlName) == 1000))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Connect");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                // HexStr0x2Int reads the hex text, and the result is cast to int.
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 1001))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Customer PID/VID");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setCSLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                // appendText is still null here, and null plus a string is that string, so the
                // value is the Debug PID alone. Leading zeros drop, so "0100" saves as "100".
                fetchStr2 = fetchInt.ToString();
                appendText = appendText + fetchStr2;
                m_FocusItem.setStrValue(appendText);
            }
            // A new if chain starts here. An index handled by the branches above matches none of
            // the branches below.
            if ((getTestIndex( xmlType, xmlName) == 1002))
            {
                m_FocusItem.setTestType("ConnepelreVan");
                m_FocusItem.setTestName("Reset Device");

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2000))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check FWID");
                m_FocusItem.setSubType(15);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                // The two texts are joined with no separator, followed by each number as eight hex
                // digits. Texts "A" and "BC" with 10 and 255 give "ABC0000000A000000FF".
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchInt.ToString("X8");
                appendText = appendText + fetchStr2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                   fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                  fetchStr2 = fetchInt.ToString("X8");
                appendText = appendText + fetchStr2;

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2001))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Get HW/SN/FW");
                m_FocusItem.setSubType(107);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2002))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("AUTOCAL_GEN_CONF (HEX)");
                m_FocusItem.setSubType(200);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                m_FocusItem.setLowLimit(fetchInt);

                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2003))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check Disable HID");
                m_FocusItem.setSubType(300);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2004))
            {
                m_FocusItem.setTestType("DeviceInfo");
                m_FocusItem.setTestName("Check Vendor Code");
                m_FocusItem.setSubType(400);

                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 2200))
            {
                m_FocusItem.setTestType("BarCodeInfo");
                m_FocusItem.setTestName("Get BarCode");

                // Five fields from rows 2 to 6, each copied as typed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3001) || (getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3101)
                || (getTestIndex( xmlType, xmlName) == 3200) || (getTestIndex( xmlType, xmlName) == 3201))
            {
                // The hundreds pick the type: 30xx is OpenShort, 31xx OpenShort_Adv and 32xx
                // OpenShort_Cell. The last digit picks the name: 0 is Avg and 1 is Std.
                if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3001))
                    m_FocusItem.setTestType("OpenShort");
                else if ((getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3101))
                    m_FocusItem.setTestType("OpenShort_Adv");
                else
                    m_FocusItem.setTestType("OpenShort_Cell");

                if ((getTestIndex( xmlType, xmlName) == 3000) || (getTestIndex( xmlType, xmlName) == 3100) || (getTestIndex( xmlType, xmlName) == 3200))
                {
                    m_FocusItem.setTestName("Open Short - Avg");
                }
                else if ((getTestIndex( xmlType, xmlName) == 3001) || (getTestIndex( xmlType, xmlName) == 3101) || (getTestIndex( xmlType, xmlName) == 3201))
                {
                    m_FocusItem.setTestName("Open Short - Std");
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                // Rows 4 and 5 are copied as typed, then rows 6 and 7 are added as flags, giving
                // for example "0;1;1;0".
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";";
                appendText = appendText + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 3300) || (getTestIndex( xmlType, xmlName) == 3301)
                || (getTestIndex( xmlType, xmlName) == 3302) || (getTestIndex(xmlType, xmlName) == 3303) ) 
            {
                m_FocusItem.setTestType("OpenShort");
                if (getTestIndex( xmlType, xmlName) == 3300)
                {
                    m_FocusItem.setTestName("Open Short - Line2Line");
                }
                else if (getTestIndex( xmlType, xmlName) == 3301)
                {
                    m_FocusItem.setTestName("Open Short - Dot2Dot");
                }
                else if (getTestIndex(xmlType, xmlName) == 3302)
                {
                    m_FocusItem.setTestName("Open Short - Double Drive");
                }
                else if (getTestIndex(xmlType, xmlName) == 3303)
                {
                    m_FocusItem.setTestName("Open Short - Double Drive Multiple");
                }

                index = 0;
                if ((getTestIndex( xmlType, xmlName) == 3300) || (getTestIndex( xmlType, xmlName) == 3301))
                {
                    // Two flag rows plus eight limit rows put the first field at row 10.
                    index = 10; // 10 item
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCSLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCSEdgeLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDEdgeLimit(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel0(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel1(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeChannel2(fetchInt);

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setICEdgeLimit(fetchInt);

                    if (getTestIndex( xmlType, xmlName) == 3301)
                    {
                        // Dot Number Limit takes row 10, which moves the first field to row 11.
                        index = index + 1;
                        fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                        if (fetchStr1.Length > 0)
                        {
                            fetchInt = Convert.ToInt32(fetchStr1);
                        }
                        else
                        {
                            fetchInt = 0;
                        }
                        m_FocusItem.setDotNumLimit(fetchInt);
                    }
                } 
                else if (getTestIndex( xmlType, xmlName) == 3302)
                {
                    // Two flag rows plus Limit and CD Edge Limit put the first field at row 4.
                    index = 4; // 4 item  
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setLimit(fetchInt);
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setCDEdgeLimit(fetchInt);
                }
                else if (getTestIndex(xmlType, xmlName) == 3303)
                {
                    index = 4; // 4 item  
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        fetchInt = 0;
                    }
                    m_FocusItem.setLimit(fetchInt);
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                    if (fetchStr1.Length > 0)
                    {
                        fetchInt = Convert.ToInt32(fetchStr1);
                    }
                    else
                    {
                        // Unlike the other empty cells in this branch, an empty Drive Number Limit
                        // saves as 1.
                        fetchInt = 1;
                    }
                    m_FocusItem.setDriveNumLimit(fetchInt);
                }


                fetchInt = index;
                // Four fields follow in the order getItemDetail shows them: two numbers copied as
                // typed, then two flags.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                appendText = appendText + ";";
                appendText = appendText + fetchStr1;
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                index = index + 1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                index = index + 1;
                // Only 3302 has a fifth field, Method Option, in the row after Save Raw Data.
                if (getTestIndex( xmlType, xmlName) == 3302)
                {
                    fetchInt = index;
                    index = index + 1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[fetchInt].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 4000) || (getTestIndex( xmlType, xmlName) == 4100))
            {
                m_FocusItem.setTestType("NoiseTest");
                if (getTestIndex( xmlType, xmlName) == 4000) 
                    m_FocusItem.setTestName("ADC Level - Min");
                else
                    m_FocusItem.setTestName("Noise Level - Min");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);                   
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                // The Min tests keep only the low limit; the high limit is set to 0.
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                // 4000 adds its four fields with N/A defaults, rows 5 to 8, copied as typed.
                if (getTestIndex( xmlType, xmlName) == 4000)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;

                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                    appendText = appendText + ";";
                    appendText = appendText + fetchStr1;
                }                 
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 4001) || (getTestIndex( xmlType, xmlName) == 4101) )
            {
                m_FocusItem.setTestType("NoiseTest");
                if (getTestIndex( xmlType, xmlName) == 4001) 
                    m_FocusItem.setTestName("ADC Level - Max");
                else
                    m_FocusItem.setTestName("Noise Level - Max");

                m_FocusItem.setLowLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);                   
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                // The string value holds only the first two fields. The IC nodes in rows 5 and 6
                // are read as hex into their own setters.
                m_FocusItem.setStrValue(appendText);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1 );
               
                m_FocusItem.setICNode0(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);  

                m_FocusItem.setICNode1(fetchInt);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5000))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Program Flash (XMLS)");
               
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5001))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Compare Flash (XMLS)");

                // Both flags are stored in the limits as 1 or 0.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5002))
            {   
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Enable HID");

                // Only the low limit changes; the high limit and the string value stay as they
                // were.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
            }
            else if ((getTestIndex( xmlType, xmlName) == 5006))
            {
                m_FocusItem.setTestType("SetupConfig");
                m_FocusItem.setTestName("Program RAM (XMLS)");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6000))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Program Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                // A failed read of row 5 is swallowed, and the file then stays the only field.
                try
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1 == "True")
                    {
                        appendText = appendText + ";1";
                    }
                    else
                    {
                        appendText = appendText + ";0";
                    }
                }
                catch (Exception)
                {
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6001))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Compare Firmware");

                // The whole file name becomes the string value; the limits are left as they were.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6002))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Program WIF");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                // As for 6000, a failed read of row 5 leaves the WIF file as the only field.
                try
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                    if (fetchStr1 == "True")
                    {
                        appendText = appendText + ";1";
                    }
                    else
                    {
                        appendText = appendText + ";0";
                    }
                }
                catch (Exception)
                {
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6003))
            {
                m_FocusItem.setTestType("ProgFlash");
                m_FocusItem.setTestName("Compare WIF");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6100))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Program Bridge Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1=="True")
                {
                   fetchInt = 1;
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6101))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Compare Bridge Firmware");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 6102))
            {
                // 6102 has no rows beyond the two flags; only the type and name change.
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Get Bridge Firmware Version");
            }
            else if ((getTestIndex( xmlType, xmlName) == 6103))
            {
                m_FocusItem.setTestType("ProgBridgeFlash");
                m_FocusItem.setTestName("Get Bridge Firmware CRC");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7000))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Test");

                // Three numbers copied as typed and then a flag, giving for example "10;20;30;1".
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7001))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Frame/Cross Advanced Test");
                // Rows 2 to 12, where rows 5 and 10 are flags and the rest are copied as typed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" +  fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7002))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Draw Frame/Cross Simple Test");

                // Rows 2 to 11, where rows 5, 7 and 9 are flags and the rest are copied as typed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
           else if ((getTestIndex( xmlType, xmlName) == 7003))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Four Points Test");

                // Rows 2 to 6, where rows 4 and 6 are flags.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 7004))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Ten Fingers Test");

                // Rows 2 to 5, where only row 4 is a flag.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
               
                m_FocusItem.setStrValue(appendText);
            }
            else   if ((getTestIndex( xmlType, xmlName) == 7005))
            {   
                m_FocusItem.setTestType("DrawBar");
                m_FocusItem.setTestName("Stylus(Pen) Test");

                // Rows 2 to 12, where row 4 and rows 8 to 12 are flags.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
               if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 8000))
            {
                m_FocusItem.setTestType("SetupPIDVID");
                m_FocusItem.setTestName("Program PID/VID");

                // Same rows as 1000: the VID goes to the high limit and the PID to the low limit.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
               
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                fetchInt = (int) Module1.HexStr0x2Int(fetchStr1);
               
                m_FocusItem.setLowLimit(fetchInt);

                // The whole string value is this one flag.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setStrValue("1");
                }
                else
                {
                    m_FocusItem.setStrValue("0");
                }
            }
          else  if ((getTestIndex(xmlType, xmlName) == 8001))
            {
                m_FocusItem.setTestType("SetupPIDVID");
                m_FocusItem.setTestName("Compare PID/VID");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);
                   
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                   fetchInt = (int)Module1.HexStr0x2Int(fetchStr1);

                m_FocusItem.setLowLimit(fetchInt);

                // 8001 has no option row, and its string value is fixed at "0".
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9000))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Calibration");
                // Auto Calibration goes to the low limit and Auto Calibration Only to the high
                // limit, each as 1 or 0.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setHighLimit(1);
                }
                else
                {
                    m_FocusItem.setHighLimit(0);
                }

                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9001))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Touch Data");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9003))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Gaussian");
                // The low limit is fixed at 15 whatever getItemDetail showed. The Show Type in row
                // 2 becomes the high limit.
                m_FocusItem.setLowLimit(15);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                // Five fields from rows 3 to 7, copied as typed, giving for example
                // "1000;300;0;150;20".
                index = 3;
                for (int i = 0; i < 5; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9005))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Show Ref Image");
                // Both limits are fixed, at 15 and 1; there are no limit rows.
                m_FocusItem.setLowLimit(15);
                m_FocusItem.setHighLimit(1);

                // Three fields from rows 2 to 4, copied as typed.
                index = 2;
                for (int i = 0; i < 3; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9002))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Get X/Y Value");

                // 9002 keeps only the low limit, and an empty cell saves as 0.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9004))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("DX/DY Manual");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    // An empty DX, and likewise an empty DY, saves as 1.
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);
                m_FocusItem.setStrValue("0");
            }
            else if ((getTestIndex( xmlType, xmlName) == 9006))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Save Raw Data");

                // An empty frame count saves as 1, the lowest value getItemDetail offers.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 1;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                // Row 4 becomes the whole string value, as typed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                m_FocusItem.setStrValue(fetchStr1);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9007))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Local Min Check");

                m_FocusItem.setLowLimit(15);
                m_FocusItem.setHighLimit(1);

                // A single field from row 2.
                index = 2;
                 for (int i = 0; i < 1; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                    
                }
               
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9008))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Remove Mask");
                // appendText is still null here, so the mask items get no string value, and
                // getItemDetail reads them back as "".
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9009))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Set Mask");
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 9010))
            {
                m_FocusItem.setTestType("TouchPanel");
                m_FocusItem.setTestName("Use Global Reference Image");
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1101))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Measure Spots");
                // Panel width and height go to the limits as doubles, and an empty cell saves as
                // 1.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);

                // Four fields from rows 4 to 7, copied as typed.
                index = 4;
                for (int i = 0; i < 4; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0)
                        appendText = fetchStr1;
                    else
                        appendText = appendText + ";" + fetchStr1;
                    index = index + 1;                     
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1102))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Measure Edge Corner");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 1;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit2 = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit2 = 1;
                }
                m_FocusItem.setHighLimit(fetchLimit2);

                // Row 4 is the point file, copied as typed, and row 5 the Expand flag as 1 or 0,
                // giving for example "points.txt;1".
                index = 4;
                for (int i = 0; i < 2; i++)
                {
                    fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[index].Cells["Value"].Value.ToString();

                    if (i == 0) 
                        appendText = fetchStr1;
                    else
                    {
                        if (fetchStr1 == "True")
                        {
                            appendText = appendText + ";1";
                        }
                        else
                        {
                            appendText = appendText + ";0";
                        }
                    }

                    index = index + 1;                    
                }

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 1103))
            {
                m_FocusItem.setTestType("PanelShift");
                m_FocusItem.setTestName("Inverse Edge Corner");

                // Any text other than "True" saves as 0. The high limit and the string value are
                // fixed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    m_FocusItem.setLowLimit(1);
                }
                else
                {
                    m_FocusItem.setLowLimit(0);
                }
                m_FocusItem.setHighLimit(0);
                m_FocusItem.setStrValue("0");
            }
            
            else if ((getTestIndex( xmlType, xmlName) == 2100))
            {   
                // The ShortCheck branches set no test name, so the item keeps the one it was
                // loaded with.
                m_FocusItem.setTestType("ShortCheck");

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                // Row 7 is Sample Channel; an empty cell saves as 90.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 90;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                // Row 10 is CS Tail; an empty cell saves as 127.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 127;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[13].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[14].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[15].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[16].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[17].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2101))
            {   
                m_FocusItem.setTestType("ShortCheck");
                // 2101 shows no low limit row, so the low limit is fixed at 0.
                m_FocusItem.setLowLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                // Row 8 is CD Tail; an empty cell saves as 79.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 79;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[13].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchInt.ToString();
                appendText = appendText + ";" + fetchStr2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[14].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2102))
            {   
                m_FocusItem.setTestType("ShortCheck");
                // 2102, 2103 and 2105 keep both limits at 0.
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                // Only 2102 has the Totem Type row, and an empty cell saves as 0.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                fetchStr2 = fetchInt.ToString();
                appendText = appendText + ";" + fetchStr2;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2103)) 
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                // The Mask Threshold is copied as typed and is the last field for 2103.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2105))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2106))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }           
            else if ((getTestIndex( xmlType, xmlName) == 2107))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setHighLimit(fetchInt);

                // Frames and Save Data to Log, rows 4 and 5, are copied as typed, so the 0/1 log
                // setting is not turned into a flag.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                // An empty Channel Size saves as 16, and an empty Diff in row 9 as 1000.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 16;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 1000;
                }
                appendText2 = fetchInt.ToString();
                appendText = appendText + ";" + appendText2;

                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2108))
            {   
                m_FocusItem.setTestType("ShortCheck");
                // 2108 keeps only a low limit.
                m_FocusItem.setHighLimit(0);
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 0;
                }
                m_FocusItem.setLowLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                appendText = fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2109))
            {   
                m_FocusItem.setTestType("ShortCheck");
                m_FocusItem.setLowLimit(0);
                m_FocusItem.setHighLimit(0);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
            else if ((getTestIndex( xmlType, xmlName) == 2110))
            {   
                m_FocusItem.setTestType("ShortCheck");
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[2].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchLimit = Convert.ToDouble(fetchStr1);
                }
                else
                {
                    fetchLimit = 0;
                }
                m_FocusItem.setLowLimit(fetchLimit);

                // An empty high limit saves as 130.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[3].Cells["Value"].Value.ToString();
                if (fetchStr1.Length > 0)
                {
                    fetchInt = Convert.ToInt32(fetchStr1);
                }
                else
                {
                    fetchInt = 130;
                }
                m_FocusItem.setHighLimit(fetchInt);

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[4].Cells["Value"].Value.ToString();
                appendText = fetchStr1;

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[5].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;

                // Rows 6 to 11 are six flags in a row, followed by row 12, a number copied as
                // typed.
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[6].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[7].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }

                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[8].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[9].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[10].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[11].Cells["Value"].Value.ToString();
                if (fetchStr1 == "True")
                {
                    appendText = appendText + ";1";
                }
                else
                {
                    appendText = appendText + ";0";
                }
                fetchStr1 = arrayDGV[tabControl1.SelectedIndex].Rows[12].Cells["Value"].Value.ToString();
                appendText = appendText + ";" + fetchStr1;
                m_FocusItem.setStrValue(appendText);
            }
        }
    }
}
