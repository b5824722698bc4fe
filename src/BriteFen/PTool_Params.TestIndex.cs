/*
 * Translates a test's category string and step name, given as two exact strings, into a fixed
 * integer test code for the PTool_Params form. The lookup is a single chain of paired string
 * comparisons: the first branch whose category and name both match sets the code, and an unmatched
 * pair leaves it at zero. Codes are grouped by category in thousand or hundred blocks, so the same
 * step name under different categories yields different codes. The method keeps no state and reads
 * no form fields, so calls can come in any order.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriteFen {
    public partial class PTool_Params : Form {

        /// <summary>
        /// Comparison uses the string == operator, which is ordinal and case-sensitive. "connect",
        /// or "Connect" with a trailing space, will not match "Connect". A null argument makes
        /// every comparison false, so the method returns 0 rather than throwing.
        /// </summary>
        private int getTestIndex(string TestType, string TestName) {
            // Zero is the not-found result. No listed pair maps to 0, so callers can read 0 as an
            // unrecognized category or name.
            int TestIndex = 0;
            // Every category/name pair in the chain is distinct, so branch order does not change
            // the result. If a pair were added twice, only the first branch would ever be reached.
            if ((TestType == "ConnepelreVan") && (TestName == "Connect")) {
                TestIndex = 1000;
            } else if ((TestType == "ConnepelreVan") && (TestName == "Customer PID/VID")) {
                TestIndex = 1001;
            } else if ((TestType == "ConnepelreVan") && (TestName == "Reset Device")) {
                TestIndex = 1002;
            } else if ((TestType == "PanelShift") && (TestName == "Measure Spots")) {
                TestIndex = 1101;
            } else if ((TestType == "PanelShift") && (TestName == "Measure Edge Corner")) {
                TestIndex = 1102;
            } else if ((TestType == "PanelShift") && (TestName == "Inverse Edge Corner")) {
                TestIndex = 1103;
            } else if ((TestType == "DeviceInfo") && (TestName == "Check FWID")) {
                TestIndex = 2000;
            } else if ((TestType == "DeviceInfo") && (TestName == "Get HW/SN/FW")) {
                TestIndex = 2001;
            } else if ((TestType == "DeviceInfo") && (TestName == "Check RefImg Status")) {
                TestIndex = 2002;
            } else if ((TestType == "DeviceInfo") && (TestName == "Check Disable HID")) {
                TestIndex = 2003;
            } else if ((TestType == "DeviceInfo") && (TestName == "Check Vendor Code")) {
                TestIndex = 2004;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - Std")) {
                TestIndex = 2100;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - CD")) {
                TestIndex = 2101;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - Check Totem for TM2.1")) {
                TestIndex = 2102;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - Check Totem for TM2.0")) {
                TestIndex = 2103;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - Check Slash Totem")) {
                TestIndex = 2105;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - CS and CD cross short")) {
                TestIndex = 2106;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - Std Avg. Window")) {
                TestIndex = 2107;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - CD use Disable Pin")) {
                TestIndex = 2108;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - CD use Disable Pin Merge")) {
                TestIndex = 2109;
            } else if ((TestType == "ShortCheck") && (TestName == "Short Check - CS use Disable Pin(Ratio)")) {
                TestIndex = 2110;
            } else if ((TestType == "BarCodeInfo") && (TestName == "Get BarCode")) {
                TestIndex = 2200;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Avg")) {
                TestIndex = 3000;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Std")) {
                TestIndex = 3001;
            } else if ((TestType == "OpenShort_Adv") && (TestName == "Open Short - Avg")) {
                TestIndex = 3100;
            } else if ((TestType == "OpenShort_Adv") && (TestName == "Open Short - Std")) {
                TestIndex = 3101;
            } else if ((TestType == "OpenShort_Cell") && (TestName == "Open Short - Avg")) {
                TestIndex = 3200;
            } else if ((TestType == "OpenShort_Cell") && (TestName == "Open Short - Std")) {
                TestIndex = 3201;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Line2Line")) {
                TestIndex = 3300;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Dot2Dot")) {
                TestIndex = 3301;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Double Drive")) {
                TestIndex = 3302;
            } else if ((TestType == "OpenShort") && (TestName == "Open Short - Double Drive Multiple")) {
                TestIndex = 3303;
            } else if ((TestType == "NoiseTest") && (TestName == "ADC Level - Min")) {
                TestIndex = 4000;
            } else if ((TestType == "NoiseTest") && (TestName == "ADC Level - Max")) {
                TestIndex = 4001;
            } else if ((TestType == "NoiseTest") && (TestName == "Noise Level - Min")) {
                TestIndex = 4100;
            } else if ((TestType == "NoiseTest") && (TestName == "Noise Level - Max")) {
                TestIndex = 4101;
            } else if ((TestType == "SetupConfig") && (TestName == "Program Flash (XMLS)")) {
                TestIndex = 5000;
            } else if ((TestType == "SetupConfig") && (TestName == "Compare Flash (XMLS)")) {
                TestIndex = 5001;
            } else if ((TestType == "SetupConfig") && (TestName == "Enable HID")) {
                TestIndex = 5002;
            } else if ((TestType == "SetupConfig") && (TestName == "Program RAM (XMLS)")) {
                TestIndex = 5006;
            } else if ((TestType == "ProgFlash") && (TestName == "Program Firmware")) {
                TestIndex = 6000;
            } else if ((TestType == "ProgFlash") && (TestName == "Compare Firmware")) {
                TestIndex = 6001;
            } else if ((TestType == "ProgFlash") && (TestName == "Program WIF")) {
                TestIndex = 6002;
            } else if ((TestType == "ProgFlash") && (TestName == "Compare WIF")) {
                TestIndex = 6003;
            } else if ((TestType == "ProgBridgeFlash") && (TestName == "Program Bridge Firmware")) {
                TestIndex = 6100;
            } else if ((TestType == "ProgBridgeFlash") && (TestName == "Compare Bridge Firmware")) {
                TestIndex = 6101;
            } else if ((TestType == "ProgBridgeFlash") && (TestName == "Get Bridge Firmware Version")) {
                TestIndex = 6102;
            } else if ((TestType == "ProgBridgeFlash") && (TestName == "Get Bridge Firmware CRC")) {
                TestIndex = 6103;
            } else if ((TestType == "DrawBar") && (TestName == "Draw Test")) {
                TestIndex = 7000;
            } else if ((TestType == "DrawBar") && (TestName == "Draw Frame/Cross Advanced Test")) {
                TestIndex = 7001;
            } else if ((TestType == "DrawBar") && (TestName == "Draw Frame/Cross Simple Test")) {
                TestIndex = 7002;
            } else if ((TestType == "DrawBar") && (TestName == "Four Points Test")) {
                TestIndex = 7003;
            } else if ((TestType == "DrawBar") && (TestName == "Ten Fingers Test")) {
                TestIndex = 7004;
            } else if ((TestType == "DrawBar") && (TestName == "Stylus(Pen) Test")) {
                TestIndex = 7005;
            } else if ((TestType == "SetupPIDVID") && (TestName == "Program PID/VID")) {
                TestIndex = 8000;
            } else if ((TestType == "SetupPIDVID") && (TestName == "Compare PID/VID")) {
                TestIndex = 8001;
            } else if ((TestType == "TouchPanel") && (TestName == "Calibration")) {
                TestIndex = 9000;
            } else if ((TestType == "TouchPanel") && (TestName == "Show Touch Data")) {
                TestIndex = 9001;
            } else if ((TestType == "TouchPanel") && (TestName == "Get X/Y Value")) {
                TestIndex = 9002;
            } else if ((TestType == "TouchPanel") && (TestName == "Show Gaussian")) {
                TestIndex = 9003;
            } else if ((TestType == "TouchPanel") && (TestName == "DX/DY Manual")) {
                TestIndex = 9004;
            } else if ((TestType == "TouchPanel") && (TestName == "Show Ref Image")) {
                TestIndex = 9005;
            } else if ((TestType == "TouchPanel") && (TestName == "Save Raw Data")) {
                TestIndex = 9006;
            } else if ((TestType == "TouchPanel") && (TestName == "Local Min Check")) {
                TestIndex = 9007;
            } else if ((TestType == "TouchPanel") && (TestName == "Remove Mask")) {
                TestIndex = 9008;
            } else if ((TestType == "TouchPanel") && (TestName == "Set Mask")) {
                TestIndex = 9009;
            } else if ((TestType == "TouchPanel") && (TestName == "Use Global Reference Image")) {
                TestIndex = 9010;
            } else if ((TestType == "SelfTest") && (TestName == "Test UART Connection")) {
                TestIndex = 10000;
            } else if ((TestType == "SelfTest") && (TestName == "Test Bridge Connection")) {
                TestIndex = 10001;
            }

            // The value is returned unchanged: either one of the codes set above or 0 when no
            // branch matched.
            return TestIndex;
        }
    }
}
