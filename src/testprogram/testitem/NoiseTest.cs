/*
 * Measures per-column signal levels of the touch panel over eight captured frames and judges them
 * against limits, as a test item. SetupDesc fills the texts and default limits for subtypes 0, 1
 * and 10, and treats every other value as Noise Level - Max. Execute reads the channel mode and
 * raw-data flag from m_StrValue, captures frames, and subtracts a reference frame for subtypes 10
 * and up. It then computes statistics over a channel window and fails at the first column out of
 * range. CreateGolden, get_CS_Golden, set_CS_Golden and NoiseGolden keep a separate pair of
 * per-column minimum and maximum arrays, which NoiseGolden fills from a fresh capture.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using testprogram;


namespace testprogram.testitem
{
    public class NoiseTest : TestItem
    {
        /// <summary>
        /// Golden per-column minimum and maximum; null until CreateGolden runs, which gives each
        /// 128 entries.
        /// </summary>
        private UInt16[] m_CS_Golden_Min;
        private UInt16[] m_CS_Golden_Max;
        private UInt16[] m_CS_Limit;
        private UInt16[] m_CD_Limit;
        /// <summary>
        /// Set in Execute from the first field of m_StrValue; selects the column window that is
        /// checked.
        /// </summary>
        private Int32 m_ChannelMode;
        /// <summary>
        /// Set in Execute from the second field; a nonzero value appends the frames to the log.
        /// </summary>
        private Int32 m_SaveTestRawdata;
        /// <summary>
        /// Each constructor fills the texts through SetupDesc. If that throws, it disposes the base
        /// before rethrowing, since the caller never receives the object.
        /// </summary>
        public NoiseTest(TestItem p_TestItem)
            : base(p_TestItem)
        {
            try
            {
                SetupDesc(p_TestItem.SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public NoiseTest(UInt32 p_SubType, TestItem p_TestItem)
            : base(p_SubType, p_TestItem)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public NoiseTest(UInt32 p_SubType, Int32 p_Position, String p_TestName, pelrevan.CooltouchDevice p_SelsatiaDevice)
            : base(p_SubType, p_Position, p_TestName, p_SelsatiaDevice)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public NoiseTest(UInt32 p_SubType, Int32 p_Position, String p_TestName) : base(p_SubType, p_Position, p_TestName)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public NoiseTest(UInt32 p_SubType, Int32 p_Position) : base(p_SubType, p_Position)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        public NoiseTest(UInt32 p_SubType) : base(p_SubType)
        {
            try
            {
                SetupDesc(p_SubType);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        /// <summary>
        /// Nothing of its own to release; both paths hand over to the base Dispose with the same
        /// flag.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
                base.Dispose(false);
        }
        /// <summary>
        /// p_SubType 0 and 10 reset the low limit to 0, while 1 and every value outside 0, 1 and 10
        /// reset the high limit to 0. Execute reads only the first two fields of m_StrValue, so the
        /// N/A entries given for subtype 0 are not used there.
        /// </summary>
        public void SetupDesc(UInt32 p_SubType)
        {
            Module1.ConsoleShow("NoiseTest::SetupDesc()");
            if (p_SubType == 0)
            {
                m_XML_TestType
                = "NoiseTest";

                m_XML_TestName
                    = "ADC Level - Min";

                m_Type
                    = "NoiseTest\t: ADC Level - Min";

                m_Description
                    = "ADC level is intended to read raw data, and compute minimum value of each column's signal. Without touching the screen it gives the ADC level";

                m_LowLimit = 0;
                m_StrValue = "0;0;N/A;N/A;N/A;N/A";
                // Execute leaves columns equal to m_ICNode0 or m_ICNode1 out of the maximum
                // checks; both start at 65535.
                m_ICNode0 = 65535;
                m_ICNode1 = 65535;
            }
            else if (p_SubType == 1)
            {
                m_XML_TestType
                = "NoiseTest";

                m_XML_TestName
                    = "ADC Level - Max";

                m_Type
                    = "NoiseTest\t: ADC Level - Max";

                m_Description
                    = "ADC level is intended to read raw data, and compute maximum value of each column's signal. Without touching the screen it gives the ADC level";

                m_HighLimit = 0;
                m_StrValue = "0;0";
                m_ICNode0 = 65535;
                m_ICNode1 = 65535;
            }
            else if (p_SubType == 10)
            {
                m_XML_TestType
                = "NoiseTest";

                m_XML_TestName
                    = "Noise Level - Min";

                m_Type
                    = "NoiseTest\t: Noise Level - Min";

                m_Description
                    = "Noise level is intended to read processed data, and compute minimum value of each column's signal. Without touching the screen it gives the ADC level";

                m_LowLimit = 0;
                m_StrValue = "0;0";
                m_ICNode0 = 65535;
                m_ICNode1 = 65535;
            }
            else
            {
                m_XML_TestType
                = "NoiseTest";

                m_XML_TestName
                    = "Noise Level - Max";

                m_Type
                    = "NoiseTest\t: Noise Level - Max";

                m_Description
                    = "Noise level is intended to read processed data, and compute maximum value of each column's signal. Without touching the screen it gives the ADC level";

                m_HighLimit = 0;
                m_StrValue = "0;0";
                m_ICNode0 = 65535;
                m_ICNode1 = 65535;
            }

            m_SubType = p_SubType;
            m_enConsole = true;
            m_enLog = true;
        }

        /// <summary>
        /// Replaces both golden arrays with col_total + 1 zeroed entries. col_total is 127 whatever
        /// the protocol version, so each array has 128 entries.
        /// </summary>
        public void CreateGolden()
        {
            Module1.ConsoleShow("NoiseTest::CreateGolden()");
            int Index;
            int col_total;
            col_total = 127;
            if (m_CooltouchDevice.ProtocolVersion == 2)
                col_total = 127;
            m_CS_Golden_Min = null;
            m_CS_Golden_Min = new UInt16[col_total + 1];
            m_CS_Golden_Max = null;
            m_CS_Golden_Max = new UInt16[col_total + 1];

            for (Index = 0; Index < m_CS_Golden_Min.Length; Index++)
            {
                m_CS_Golden_Min[Index] = 0x0;
            }
            for (Index = 0; Index < m_CS_Golden_Max.Length; Index++)
            {
                m_CS_Golden_Max[Index] = 0x0;
            }
        }
        /// <summary>
        /// Type 0 reads the minimum and any other Type reads the maximum. Before CreateGolden it
        /// returns 0; afterwards, an Index outside 0 to 127 throws IndexOutOfRangeException.
        /// </summary>
        public UInt16 get_CS_Golden(Int32 Type, Int32 Index)
        {
            UInt16 iRet;

            if (m_CS_Golden_Min == null || m_CS_Golden_Max == null)
            {
                iRet = 0;
            }
            else
            {
                if (Type == 0)
                    iRet = m_CS_Golden_Min[Index];
                else
                    iRet = m_CS_Golden_Max[Index];
            }
            return (iRet);
        }
        /// <summary>
        /// Does nothing before CreateGolden has run; otherwise Type chooses the array as in
        /// get_CS_Golden.
        /// </summary>
        public void set_CS_Golden(Int32 Type, Int32 Index, UInt16 Value)
        {            
            if (m_CS_Golden_Min == null || m_CS_Golden_Max == null)
            {
               
            }
            else
            {
                if (Type == 0)
                    m_CS_Golden_Min[Index] = Value; 
                else
                    m_CS_Golden_Max[Index] = Value;
            }
        }


        /// <summary>
        /// Reads 8 frames and judges each column of the channel window (m_StrValue "channel mode;
        /// save raw data"): 0 ADC Level its minimum at least Low Limit, 1 its maximum at most High
        /// Limit; 10 and 11 Noise Level the same on each frame less the reference, the minimum at
        /// least -Low Limit. 1 and 11 leave out the columns IC Node 0 and 1.
        /// </summary>
        public override void Execute()
        {
            Module1.ConsoleShow("NoiseTest::Execute()");
            String[] fields = m_StrValue.Split(new char[] { ';' });
            int[][] frames = null;
            int[] reference = null;
            double[] mean, std;
            int[] min, max;

            ResetProgress(1, 14);
            m_ErrorCode = 0;
            m_ErrorMsg = "";
            SetProgress(1, 100);
            switch (CheckModel() > 0 ? 1 : 0)
            {
                case 0:
                    // Only fields 0 and 1 of m_StrValue are read. A missing or unparsable value
                    // becomes 0, which means channel mode 0 and no raw data saved.
                    if (!int.TryParse(fields[0], out m_ChannelMode))
                        m_ChannelMode = 0;
                    if (fields.Length <= 1 || !int.TryParse(fields[1], out m_SaveTestRawdata))
                        m_SaveTestRawdata = 0;

                    // Subtypes 10 and up first capture one reference frame, then switch the source
                    // back to processed data before the eight measured frames are read.
                    if (m_SubType >= 10)
                    {
                        MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.REFERENCE_DATA, true);
                        frames = MOD_GetFrames(1);
                        MOD_SetImageSrc((Int32)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
                        reference = frames == null ? null : frames[0];
                    }
                    // If the reference capture failed, frames stays null and the run ends with
                    // ERR_READ_IMAGE and no test state.
                    if (m_SubType < 10 || reference != null)
                        frames = MOD_GetFrames(8);
                    if (frames == null)
                    {
                        m_ErrorCode = (uint)ERROR_CODES.ERR_READ_IMAGE;
                        m_ErrorMsg = "Read Frame Error";
                        break;
                    }
                    // The reference is subtracted in place, element by element. Noise values can
                    // therefore be negative, and the raw data saved below is already the
                    // difference.
                    foreach (int[] frame in frames)
                        for (int i = 0; reference != null && i < frame.Length; i++)
                            frame[i] -= reference[i];
                    if (m_SaveTestRawdata != 0)
                        m_LogContent += MOD_FramesText(frames);

                    System.Drawing.Rectangle window = MOD_ChannelWindow(m_ChannelMode);
                    bool isMin = m_SubType == 0 || m_SubType == 10;
                    MOD_ChannelStats(frames, window, true, out mean, out std, out min, out max);
                    // Only the window's columns, Width entries from Left, are printed: minimums
                    // for subtypes 0 and 10, maximums otherwise.
                    m_Console += MOD_ValuesLine(isMin ? "CS_MIN" : "CS_MAX", new ArraySegment<int>(isMin ? min : max, window.Left, window.Width));
                    m_TestState = t_TState.Pass;
                    // m_TestState starts as Pass and the loop stops at the first failing column,
                    // so m_ErrorMsg names only that one.
                    for (int cs = window.Left; cs < window.Right && m_TestState == t_TState.Pass; cs++)
                    {
                        // Example: subtype 10 with Low Limit 30 fails a column whose minimum
                        // difference is -35, since -35 < -30. Subtype 1 with High Limit 500 fails
                        // a column at 510 unless that column is an IC node.
                        if (isMin ? min[cs] < (m_SubType == 0 ? m_LowLimit : -m_LowLimit) : (max[cs] > m_HighLimit && cs != m_ICNode0 && cs != m_ICNode1))
                        {
                            m_TestState = t_TState.Fail;
                            m_ErrorCode = (uint)ERROR_CODES.ERR_NOISE_OVER_RANGE;
                            m_ErrorMsg = "Noise is over range at CS " + cs;
                        }
                    }
                    break;

                // An open failure sets only the error fields; the state is not judged.
                case 1:
                    m_ErrorCode = (uint)ERROR_CODES.ERR_CODE_DEVICE_OPEN_FAILED;
                    m_ErrorMsg = "Open Device Error";
                    break;
            }
            FullProgress();
        }

        /// <summary>
        /// Golden values of the ADC level: each column's minimum and maximum over 8 frames
        /// (set_CS_Golden 0 and 1), also in m_Console. False when a frame can't be read.
        /// </summary>
        public bool NoiseGolden()
        {
            Module1.ConsoleShow("NoiseTest::NoiseGolden()");
            double[] mean, std;
            int[] min, max;
            CreateGolden();
            int[][] frames = MOD_GetFrames(8);
            if (frames == null)
                return false;
            // Uses channel mode 0's window on frames without reference subtraction. The loop
            // stores every one of the min.Length entries, whatever the window.
            MOD_ChannelStats(frames, MOD_ChannelWindow(0), true, out mean, out std, out min, out max);
            for (int cs = 0; cs < min.Length; cs++)
            {
                set_CS_Golden(0, cs, (UInt16)min[cs]);
                set_CS_Golden(1, cs, (UInt16)max[cs]);
            }
            m_Console += MOD_ValuesLine("CS_MIN", min) + MOD_ValuesLine("CS_MAX", max);
            return true;
        }
    }
}
