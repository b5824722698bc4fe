/*
 * Builds the path of one touch from successive samples. The first sample passed to addTouch after
 * construction or Reset fixes the touch ID and start time. Each later sample adds its
 * straight-line step to the total length, updates the peak speed and advances the track's own
 * clock. Positions are scaled by the panel width and height, so lengths come out in those units. A
 * sample with the tip switch off records the end time that SpeedAvg and Time_OFF_ms read.
 */
using System;
using System.Linq;


namespace pelrevan
{
    public class TouchTrack : IDisposable
    {

        private byte m_TouchID;
        private int m_Time_ON;
        private int m_Time_OFF;
        private double m_Length;
        private double m_CurrentX;
        private double m_CurrentY;
        private UInt32 m_CurrentTime;
        private double m_SpeedMax;

        private ushort m_TP_Width;
        private ushort m_TP_Height;

        public TouchTrack(ushort TP_Height, ushort TP_Width)
        {
            m_TP_Height = TP_Height;
            m_TP_Width = TP_Width;
        }

        private void ReleaseResources()
        {
        }
        /// <summary>
        /// Clears the track so that the next addTouch starts a new one. The panel dimensions are
        /// kept.
        /// </summary>
        public void Reset()
        {
         
            m_Length = 0.0f;
            m_SpeedMax = 0.0f;
            m_Time_OFF = 0;
            m_Time_ON = 0;
            m_TouchID = 0;
            m_CurrentX = 0.0f;
            m_CurrentY = 0.0f;
            m_CurrentTime = 0;
        }

        public void addTouch(OneTouch p_OneTouch)
        {
            Int16 Ldt;
            Double Lnewlength = 0;
            double Lspeed = 0;

            Ldt = 0;

            // A zero TouchID means no track is open, so this sample becomes the start. If the
            // sample's own ID is 0, the next sample starts the track over again.
            if (m_TouchID == 0)
            {
                m_TouchID = p_OneTouch.ID;
                m_Time_ON = p_OneTouch.t;
                m_CurrentTime = p_OneTouch.t;
                m_SpeedMax = 0;
                // Scales the x and y of the sample by the panel size. For example, x = 0.5 with a
                // width of 1000 gives 500.
                m_CurrentX = (double)p_OneTouch.x * m_TP_Width;
                m_CurrentY = (double)p_OneTouch.y * m_TP_Height;
            }
            else
            {
                // The difference is taken on unsigned values and masked to 15 bits, so a counter
                // that wrapped still gives a small positive step: a current time of 65530 and a
                // new t of 4 give 10 ticks. Gaps of 32768 ticks or more alias to shorter ones.
                Ldt =(Int16) ((UInt32)p_OneTouch.t - m_CurrentTime & 0x7fff);
                Lnewlength = Math.Sqrt(Math.Pow(((double)p_OneTouch.x * m_TP_Width - m_CurrentX), 2.0) + Math.Pow(((double)p_OneTouch.y * m_TP_Height - m_CurrentY), 2.0));

                m_Length += Lnewlength;
                // A zero step still adds its distance to the length but skips the speed, so there
                // is no division by zero.
                if (Ldt > 0)
                {
                    // Distance per tick, times 10000. For example, a step of 5 units over 50 ticks
                    // gives 5 * 10000 / 50 = 1000.
                    Lspeed = Lnewlength * 1000 * 10 / Ldt;
                    m_SpeedMax = Math.Max(m_SpeedMax, Lspeed);
                }
                // The clock advances by the masked step instead of being set to t. It stays a
                // running total that can grow past the range of the raw counter.
                m_CurrentTime += (UInt32)Ldt;
                m_CurrentX = (double)p_OneTouch.x * m_TP_Width;
                m_CurrentY = (double)p_OneTouch.y * m_TP_Height;

                // A first sample with the tip switch off does not reach this branch, so it records
                // no end time.
                if (p_OneTouch.tipsw == false)
                {
                    m_Time_OFF = (int)m_CurrentTime;
                }
            }
        }

        public byte TouchID
        {
            get
            {
                return (m_TouchID);
            }
            set
            {
                m_TouchID=value;
            }
        }

        public ushort TP_Height
        {
            get
            {
                return (m_TP_Height);
            }
            set
            {
                m_TP_Height = value;
            }
        }

        public ushort TP_Width
        {
            get
            {
                return (m_TP_Width);
            }
            set
            {
                m_TP_Width = value;
            }
        }

        /// <summary>
        /// Length divided by the span from Time_ON_ms to Time_OFF_ms, times 1000. Time_OFF stays 0
        /// until a lift is seen, so an open track that started after time 0 reads 0. When both
        /// times truncate to the same value, the double division yields infinity, or NaN when the
        /// length is also 0.
        /// </summary>
        public double SpeedAvg
        {
            get
            {
                if (m_Time_OFF < m_Time_ON )
                {
                    return (0);
                }
                else
                { 
                    return (m_Length / (Time_OFF_ms - Time_ON_ms) * 1000);
                }
            }
        }

        public long Time_ON_ms
        {
            get
            {
                // Uses integer arithmetic: ticks * 100 / 1000 is ticks / 10, truncated, so 1234
                // gives 123.
                return (m_Time_ON * 100 / 1000);
            }
        }

        public long Time_OFF_ms
        {
            get
            {
                return (m_Time_OFF * 100 / 1000);
            }
        }

        public double Length
        {
            get
            {
                return (m_Length);
            }
        }

        public double SpeedMax
        {
            get
            {
                return (m_SpeedMax);
            }
        }


        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                ReleaseResources();
            }
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
