/*
 * Keeps an ordered list of test items and runs them on a background thread while the calling UI
 * thread keeps pumping messages. The list is filled through typed add methods, by addUtoolItem or
 * by loadProgram. The add methods hand each item the shared CooltouchDevice and, for some item
 * types, the window handle, and they chain the item's start, stop and monitor-reset events to this
 * program's own events. The insert and remove methods renumber the items' Position values, which
 * lookups by position depend on. StartLot sets up the datalog and zeroes the counters, Execute
 * runs the list, and StopLot closes the log. The list can also be saved to XML, and SaveGoldenFile
 * writes values measured on the device to an INI-style file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.CompilerServices;
using testprogram.testitem;
using testprogram.datalog;
using BriteFen;
using pelrevan;
using System.Runtime.InteropServices;

namespace testprogram
{
    /// <summary>
    /// Program states. OFFLINE is set by the constructor, by Reset and at the end of a run that was
    /// not interrupted. BUSY holds during a run and during SaveGoldenFile. PAUSED comes from Pause.
    /// ERROR comes from a failed pre-test or a thread that could not be created. GOODGOLDEN comes
    /// only from a successful SaveGoldenFile.
    /// </summary>
    public enum tPState
    {
        /// <summary>
        /// WorkerThread stops before the next item once the state is anything but PSTATE_BUSY. This
        /// is how Pause and a failed pre-test end a run.
        /// </summary>
        PSTATE_OFFLINE, PSTATE_BUSY, PSTATE_PAUSED, PSTATE_ERROR, PSTATE_GOODGOLDEN
    }

    public partial class TestProgram : IDisposable
    {        
        /// <summary>
        /// Raised by CatchMonitorReset with this program as sender. Only items wired to it reach
        /// it: those added through the SetupPIDVID, ConnepelreVan, SetupConfig, ProgBridgeFlash and
        /// ProgFlash overloads, and the ProgFlash and SetupConfig items built by addUtoolItem.
        /// </summary>
        public event System.EventHandler EventTPMonitorReset;
        /// <summary>
        /// Raised through CatchStartRun and CatchStopRun whenever an item added by an
        /// addAfterTestItem or addBeforeTestItem overload raises its own event. loadProgram items
        /// are included because they pass through addAfterTestItem. Items built by addUtoolItem are
        /// not subscribed to these.
        /// </summary>
        public event System.EventHandler EventStartRun;
        public event System.EventHandler EventStopRun;
        /// <summary>
        /// Written by the worker thread and by calls on the caller's thread, such as Pause, that
        /// run during Execute's DoEvents loop. The worker reads it before each item.
        /// </summary>
        private tPState m_ProgramState;
        private string m_ProgramName;
        private string m_ProgramPath;
        private Datalog m_Datalog;
        private Datalog m_Goldenlog;
        /// <summary>
        /// Collects the verdict lines and item console text of runs and golden saves. Reset and
        /// SaveGoldenFile clear it, Execute does not, so successive runs keep appending to it.
        /// </summary>
        private string m_Console;
        /// <summary>
        /// The add methods copy this reference into each item at the moment it is added. It must
        /// therefore be set before the list is built, and assigning a different device later does
        /// not reach items already in the list.
        /// </summary>
        public pelrevan.CooltouchDevice m_CooltouchDevice;
        /// <summary>
        /// List order is both the run order and the save order. After an insert or remove through
        /// the add and remove methods, each item's Position equals its index.
        /// </summary>
        private LinkedList<TestItem> m_TestList;
        private ProgressBar m_progressBar;
        private RichTextBox m_richTextBox;
        /// <summary>
        /// Only StartLot zeroes these, and WorkerThread adds one per executed item, so they add up
        /// across every run of a lot. As ushort they wrap to 0 after 65535 under C#'s default
        /// unchecked arithmetic.
        /// </summary>
        private ushort m_Tested;
        private ushort m_Passed;
        private ushort m_Failed;
        /// <summary>
        /// Copied into PanelShift and DrawBar items when they are added, and into the TouchPanel
        /// items addUtoolItem creates. The value is read at that moment, so it must be set before
        /// those items are added.
        /// </summary>
        private IntPtr m_WindowHandle;

        /// <summary>
        /// Holds the window most recently opened by showTestListResult; clearTestListResult closes
        /// it.
        /// </summary>
        private PassFailItemList ResultForm = null;

        /// <summary>
        /// Starts idle with an empty list. m_Datalog stays null until StartLot, and the device
        /// stays null until the CooltouchDevice property is set.
        /// </summary>
        public TestProgram()
        {
            m_ProgramName = "DefaultProgramName";
            m_ProgramState =  tPState.PSTATE_OFFLINE;
            m_Console = "";
            m_TestList = new LinkedList<TestItem>();
            m_UpdateStatus = false;
            m_IsUtoolMode = false;
            m_BarCode = "";
            m_BarCodeScanned = false;
        }

        /// <summary>
        /// Disposes through the protected overload and suppresses finalization, which this class
        /// does not need once disposed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag separates an explicit Dispose call from finalizer cleanup; managed
        /// members are touched only when it is true.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The list is disposed only if its runtime type implements IDisposable. The test
                // items themselves are not disposed here.
                IDisposable list = m_TestList as IDisposable;
                if (list != null)
                {
                    list.Dispose();
                }
            }
        }

        /// <summary>
        /// Gives each drawing or panel item the form and panel it draws in. Types are matched by
        /// substrings of the lowercased full type name, so a subclass such as OpenShort_Adv matches
        /// "openshort". TouchPanel items get the screen size passed in, the other matched types get
        /// the size from Module1.GetSystemMetrics, and items of any other type are skipped.
        /// </summary>
        public void PrepareEnv(Panel p_panelBar, Form p_formBar, int p_ScreenW, int p_ScreenH)
        {
            string ClassName = null;

            foreach (TestItem testitem in m_TestList)
            {
                // The full name includes the namespace, for example
                // "testprogram.testitem.touchpanel", so the substring test also sees namespace
                // text.
                ClassName = testitem.GetType().ToString().ToLower();
                if (ClassName.Contains("drawbar") || ClassName.Contains("touchpanel") ||
                    ClassName.Contains("openshort") || ClassName.Contains("shortcheck"))
                {
                    //setform handle for a window we draw in
                    if (ClassName.Contains("touchpanel"))
                        testitem.PrepareEnv(p_panelBar, p_formBar, p_ScreenW, p_ScreenH);
                    else
                        testitem.PrepareEnv(p_panelBar, p_formBar, Module1.GetSystemMetrics(0), Module1.GetSystemMetrics(1));//SM_CXSCREEN = 0; SM_CYSCREEN = 1; SM_CXVIRTUALSCREEN = 78; SM_CYVIRTUALSCREEN = 79;
                }                
            }
        }

        /// <summary>
        /// Stores the progress bar and text box and hands them to every item currently in the list.
        /// Items added afterwards do not receive them from this call, so call it after the list is
        /// complete.
        /// </summary>
        public void DefProgress(ProgressBar p_progressBar, RichTextBox p_richTextBox)
        {
            m_progressBar = p_progressBar;
            m_richTextBox = p_richTextBox;

            foreach (TestItem testitem in m_TestList)
            {
                testitem.DefProgress(p_progressBar, p_richTextBox);
            }

        }

        /// <summary>
        /// Blocks until the run ends while keeping the UI responsive. The run options go into
        /// fields that WorkerThread reads, then the worker starts, and Application.DoEvents
        /// processes window messages until it finishes. Those messages are how a Pause clicked
        /// during the run reaches m_ProgramState. This overload clears both batch flags, so a
        /// failing item does not stop the run.
        /// </summary>
        public void Execute([MarshalAs(UnmanagedType.U1)] bool p_DisconnectWhenDone)
        {
            this.m_DisconnectWhenDone = p_DisconnectWhenDone;
            this.m_RunBatchFile = false;
            this.m_RunBatch_NoStop = false;

            // Each call creates a new thread and replaces the reference to the previous one.
            this.m_WorkerThread = new Thread(new ThreadStart(WorkerThread));
            if (m_WorkerThread == null)
            {
                m_ProgramState = tPState.PSTATE_ERROR;
                return;
            }
            this.m_WorkerThread.Start();

            // IsAlive turns false once WorkerThread returns. From then on the final state, the
            // counters and m_Console hold the run's results.
            while (m_WorkerThread.IsAlive)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Same as the one-argument overload, but with p_RunBatchFile true the run stops at the
        /// first item that does not pass. The flag is also copied into Module1.g_RunBatchFile by
        /// the worker.
        /// </summary>
        public void Execute([MarshalAs(UnmanagedType.U1)] bool p_DisconnectWhenDone, [MarshalAs(UnmanagedType.U1)] bool p_RunBatchFile)
        {
            this.m_DisconnectWhenDone = p_DisconnectWhenDone;
            this.m_RunBatchFile = p_RunBatchFile;
            this.m_RunBatch_NoStop = false;
            this.m_WorkerThread = new Thread(new ThreadStart(WorkerThread));
            if (m_WorkerThread == null)
            {
                m_ProgramState = tPState.PSTATE_ERROR;
                return;
            }
            this.m_WorkerThread.Start();

            while (m_WorkerThread.IsAlive)
            {
                Application.DoEvents();
            }
        }
        
        /// <summary>
        /// With p_RunBatchFile and p_RunBatch_NoStop both true, the run counts as a batch run for
        /// Module1.g_RunBatchFile but continues past failures.
        /// </summary>
        public void Execute([MarshalAs(UnmanagedType.U1)] bool p_DisconnectWhenDone, [MarshalAs(UnmanagedType.U1)] bool p_RunBatchFile, [MarshalAs(UnmanagedType.U1)] bool p_RunBatch_NoStop)
        {
            this.m_DisconnectWhenDone = p_DisconnectWhenDone;
            this.m_RunBatchFile = p_RunBatchFile;
            this.m_RunBatch_NoStop = p_RunBatch_NoStop;
            this.m_WorkerThread = new Thread(new ThreadStart(WorkerThread));
            if (m_WorkerThread == null)
            {
                m_ProgramState = tPState.PSTATE_ERROR;
                return;
            }
            this.m_WorkerThread.Start();
            
            while (m_WorkerThread.IsAlive)
            {
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Only changes the state. The item that is running finishes, and WorkerThread stops before
        /// the next one. The state stays PAUSED after the run ends until Reset or the next Execute,
        /// whose worker sets BUSY again. A Pause before Execute therefore has no effect on that
        /// run.
        /// </summary>
        public void Pause()
        {
            Module1.ConsoleShow("TestProgram::Pause()");                        
            m_ProgramState = tPState.PSTATE_PAUSED;                            
        }

        /// <summary>
        /// Returns the program to idle: state offline, console emptied and each item reset. The
        /// pass and fail counters and the datalog are left as they are.
        /// </summary>
        public void Reset()
        {
            Module1.ConsoleShow("TestProgram::Reset()");
            m_ProgramState = tPState.PSTATE_OFFLINE;
            m_Console = "";                     
            
            foreach (TestItem testitem in m_TestList)
            {
                testitem.Reset();
            }
        }

        /// <summary>
        /// Reads the customer IDs from the first item whose name contains "customer pid/vid",
        /// ignoring case. PID comes from its low limit and VID from its high limit. Its string
        /// value is split at ';' into a debug PID and a boot time. For example, a value of
        /// "1234;500" gives m_DefinedPID_DBG 1234 and m_DefinedBootTime 500.
        /// </summary>
        public void getPIDVID()
        {
            string[] buffers;
            string testName = null;
            string value;

            buffers = null;
            value = null;

            Module1.ConsoleShow("TestProgram::getPIDVID()");
            // Zeroed first, so a list without such an item leaves all four at 0.
            this.m_DefinedPID = 0;
            this.m_DefinedVID = 0;
            this.m_DefinedPID_DBG = 0;
            this.m_DefinedBootTime = 0;

            foreach (TestItem testitem in m_TestList)
            {
                testName = testitem.getTestName().ToLower();
                // The match is on a substring of the lowercased name, so a name such as "Customer
                // PID/VID Check" also qualifies.
                if (testName.Contains("customer pid/vid"))
                {
                    this.m_DefinedPID = testitem.getLowLimit();
                    this.m_DefinedVID = testitem.getHighLimit();                    

                    value = testitem.getStrValue();
                    // Convert.ToUInt32 throws FormatException on text that is not a number and
                    // OverflowException on negative numbers, so a malformed value ends the call
                    // with an exception.
                    buffers = value.Split(';');                    
                    // An empty first field, as in ";500", gives a debug PID of 0 while the boot
                    // time is still read. A value without ';' gives a boot time of 0.
                    if (buffers.Length > 0 && buffers[0].Length > 0)
                    {
                        this.m_DefinedPID_DBG = Convert.ToUInt32(buffers[0]);
                    }
                    else
                    {
                        this.m_DefinedPID_DBG = 0;
                    }

                    if (buffers.Length > 1 && buffers[1].Length > 0)
                    {
                        this.m_DefinedBootTime = Convert.ToUInt32(buffers[1]);
                    }
                    else
                    {
                        this.m_DefinedBootTime = 0;
                    }
                    // Stops at the first match, so later items with a similar name are ignored.
                    break;
                }
            }
        }

        /// <summary>
        /// Begins a lot. The datalog always goes to "ptool_testlog.txt". An existing Datalog object
        /// is pointed at that name instead of being replaced. The counters are zeroed so that
        /// Tested, Passed and Failed cover only this lot.
        /// </summary>
        public void StartLot(string p_LotDescription)
        {
            string filename = null;
            Module1.ConsoleShow("TestProgram::StartLot()");

            filename = "ptool_testlog";

            if (m_Datalog != null)
            {
                m_Datalog.setFileName(filename + ".txt");

            }
            else
            {
                m_Datalog = new Datalog(filename + ".txt");
            }

            this.m_Tested = 0;
            this.m_Passed = 0;
            this.m_Failed = 0;
        }

        /// <summary>
        /// Call only after StartLot, because m_Datalog is null until then and Close on it would
        /// throw NullReferenceException.
        /// </summary>
        public void StopLot()
        {
            Module1.ConsoleShow("TestProgram::StopLot()");
            m_Datalog.Close();            
        }

        public tPState getState()
        {
            return m_ProgramState;
        }

        public string getProgramName()
        {
            return m_ProgramName;
        }

        /// <summary>
        /// Like StopLot, this needs StartLot to have created m_Datalog first.
        /// </summary>
        public string getDatalogName()
        {
            return m_Datalog.FileName;
        }

        public string getConsole()
        {
            return m_Console;
        }

        /// <summary>
        /// Accepts any name, including null or empty, and always reports success. saveProgram
        /// escapes the name when writing it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool setProgramName(string p_ProgramName)
        {
            m_ProgramName = p_ProgramName;            
                        
            return true;
        }

        /// <summary>
        /// Sets Position to each item's index in list order. For example, inserting after position
        /// 0 in a list A,B,C gives A=0, new=1, B=2, C=3. getTestItem and removeTestItem search by
        /// these values, so every structural change must be followed by this.
        /// </summary>
        public void updatePositions()
        {
            int idx;

            idx = 0;

            foreach (TestItem testitem in m_TestList)
            {
                testitem.Position = idx;
                idx++;
            }
        }

        /// <summary>
        /// Inserts after the item at p_Position, or appends when p_Position is negative or not
        /// below the count. For example, with three items, position 1 puts the new item at 2 and
        /// position 5 appends it at 3. Before inserting, the item gets the device and its start and
        /// stop events are chained to this program's events.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.ShortCheck p_ShortCheck)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            // Copies the reference that is current now, so a later change of device does not reach
            // this item.
            p_ShortCheck.m_CooltouchDevice = this.m_CooltouchDevice;
            // The subscription happens on every call, so adding the same item object twice makes
            // each of its events fire this program's event twice.
            p_ShortCheck.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ShortCheck.EventStopRun += new EventHandler(this.CatchStopRun);

            // The range check uses the count, not the Position values, which match indexes only
            // while updatePositions has run after each change.
            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_ShortCheck);
            }
            else
            {
                // getTestItem finds the item by its Position value, and Find then locates the
                // first node holding that item.
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_ShortCheck);
                }
            }

            // Renumbers all items so that the inserted item and those after it get their new
            // indexes.
            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload. In addition, the item gets the
        /// program's window handle, which must therefore be set before this call.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.PanelShift p_PanelShift)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_PanelShift.m_CooltouchDevice = this.m_CooltouchDevice;
            p_PanelShift.WindowHandle = this.m_WindowHandle;
            p_PanelShift.EventStartRun += new EventHandler(this.CatchStartRun);
            p_PanelShift.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_PanelShift);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_PanelShift);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload. Only the device and the start and stop
        /// events are passed on; the window handle is not.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.TouchPanel p_TouchPanel)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_TouchPanel.m_CooltouchDevice = this.m_CooltouchDevice;
            p_TouchPanel.EventStartRun += new EventHandler(this.CatchStartRun);
            p_TouchPanel.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_TouchPanel);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_TouchPanel);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload, with the item's monitor-reset event
        /// also chained to EventTPMonitorReset.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.SetupPIDVID p_SetupPIDVID)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_SetupPIDVID.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SetupPIDVID.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_SetupPIDVID.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SetupPIDVID.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_SetupPIDVID);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_SetupPIDVID);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload. The item's monitor-reset event is also
        /// chained, as in the SetupPIDVID overload.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.ConnepelreVan p_ConnepelreVan)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ConnepelreVan.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ConnepelreVan.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ConnepelreVan.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ConnepelreVan.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_ConnepelreVan);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_ConnepelreVan);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload. The DrawBar also receives the window
        /// handle, as PanelShift does.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.DrawBar p_DrawBar)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_DrawBar.m_CooltouchDevice = this.m_CooltouchDevice;
            p_DrawBar.WindowHandle = this.m_WindowHandle;
            p_DrawBar.EventStartRun += new EventHandler(this.CatchStartRun);
            p_DrawBar.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_DrawBar);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_DrawBar);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload; the item gets the device and start and
        /// stop wiring only.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.OpenShort p_OpenShort)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_OpenShort.m_CooltouchDevice = this.m_CooltouchDevice;
            p_OpenShort.EventStartRun += new EventHandler(this.CatchStartRun);
            p_OpenShort.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_OpenShort);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_OpenShort);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload, with monitor-reset wiring added.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.SetupConfig p_SetupConfig)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_SetupConfig.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SetupConfig.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_SetupConfig.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SetupConfig.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_SetupConfig);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_SetupConfig);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload, with monitor-reset wiring added.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.ProgBridgeFlash p_ProgBridgeFlash)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ProgBridgeFlash.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ProgBridgeFlash.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ProgBridgeFlash.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ProgBridgeFlash.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_ProgBridgeFlash);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_ProgBridgeFlash);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload, with monitor-reset wiring added.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.ProgFlash p_ProgFlash)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ProgFlash.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ProgFlash.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ProgFlash.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ProgFlash.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_ProgFlash);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_ProgFlash);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload; the item gets the device and start and
        /// stop wiring only.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.NoiseTest p_NoiseTest)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_NoiseTest.m_CooltouchDevice = this.m_CooltouchDevice;
            p_NoiseTest.EventStartRun += new EventHandler(this.CatchStartRun);
            p_NoiseTest.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_NoiseTest);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_NoiseTest);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload; the item gets the device and start and
        /// stop wiring only.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.SelfTest p_SelfTest)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_SelfTest.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SelfTest.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SelfTest.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_SelfTest);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_SelfTest);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Same insertion rules as the ShortCheck overload; the item gets the device and start and
        /// stop wiring only.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.DeviceInfo p_DeviceInfo)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_DeviceInfo.m_CooltouchDevice = this.m_CooltouchDevice;
            p_DeviceInfo.EventStartRun += new EventHandler(this.CatchStartRun);
            p_DeviceInfo.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_DeviceInfo);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_DeviceInfo);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// The overload is chosen by the argument's static type. A subclass held as a TestItem
        /// reference lands here and gets no window handle or monitor-reset wiring. loadProgram
        /// sends BarCodeInfo and unknown types through this overload.
        /// </summary>
        public void addAfterTestItem(int p_Position, testprogram.testitem.TestItem p_Testitem)
        {
            LinkedListNode<TestItem> entry = null;
            TestItem testitem = null;
            p_Testitem.m_CooltouchDevice = this.m_CooltouchDevice;
            p_Testitem.EventStartRun += new EventHandler(this.CatchStartRun);
            p_Testitem.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddLast(p_Testitem);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddAfter(entry, p_Testitem);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Inserts before the item at p_Position. When p_Position is negative or not below the
        /// count, the item goes to the front, unlike addAfterTestItem, which appends. For example,
        /// with items at 0..2, position 3 puts the new item at 0 and the others at 1..3, while
        /// position 1 puts it at 1. Wiring is the same as in the matching addAfterTestItem
        /// overload.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.ShortCheck p_ShortCheck)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_ShortCheck.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ShortCheck.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ShortCheck.EventStopRun += new EventHandler(this.CatchStopRun);
            
            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                // Prepending is the fallback here, so an out-of-range request moves every existing
                // item's Position up by one.
                this.m_TestList.AddFirst(p_ShortCheck);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_ShortCheck);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the PanelShift add: the item also gets the window
        /// handle.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.PanelShift p_PanelShift)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_PanelShift.m_CooltouchDevice = this.m_CooltouchDevice;
            p_PanelShift.WindowHandle = this.m_WindowHandle;
            p_PanelShift.EventStartRun += new EventHandler(this.CatchStartRun);
            p_PanelShift.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_PanelShift);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_PanelShift);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the TouchPanel add: the item gets the device and start
        /// and stop wiring only.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.TouchPanel p_TouchPanel)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_TouchPanel.m_CooltouchDevice = this.m_CooltouchDevice;
            p_TouchPanel.EventStartRun += new EventHandler(this.CatchStartRun);
            p_TouchPanel.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_TouchPanel);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_TouchPanel);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the SetupPIDVID add, including the monitor-reset wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.SetupPIDVID p_SetupPIDVID)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_SetupPIDVID.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SetupPIDVID.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_SetupPIDVID.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SetupPIDVID.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_SetupPIDVID);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_SetupPIDVID);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the ConnepelreVan add, including the monitor-reset
        /// wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.ConnepelreVan p_ConnepelreVan)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ConnepelreVan.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ConnepelreVan.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ConnepelreVan.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ConnepelreVan.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_ConnepelreVan);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_ConnepelreVan);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the DrawBar add: the item also gets the window handle.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.DrawBar p_DrawBar)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_DrawBar.m_CooltouchDevice = this.m_CooltouchDevice;
            p_DrawBar.WindowHandle = this.m_WindowHandle;
            p_DrawBar.EventStartRun += new EventHandler(this.CatchStartRun);
            p_DrawBar.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_DrawBar);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_DrawBar);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the OpenShort add.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.OpenShort p_OpenShort)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_OpenShort.m_CooltouchDevice = this.m_CooltouchDevice;
            p_OpenShort.EventStartRun += new EventHandler(this.CatchStartRun);
            p_OpenShort.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_OpenShort);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_OpenShort);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the SetupConfig add, including the monitor-reset wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.SetupConfig p_SetupConfig)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_SetupConfig.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SetupConfig.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_SetupConfig.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SetupConfig.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_SetupConfig);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_SetupConfig);
                }
            }

            this.updatePositions();

        }

        /// <summary>
        /// Before-insertion counterpart of the ProgBridgeFlash add, including the monitor-reset
        /// wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.ProgBridgeFlash p_ProgBridgeFlash)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ProgBridgeFlash.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ProgBridgeFlash.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ProgBridgeFlash.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ProgBridgeFlash.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_ProgBridgeFlash);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_ProgBridgeFlash);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the ProgFlash add, including the monitor-reset wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.ProgFlash p_ProgFlash)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_ProgFlash.m_CooltouchDevice = this.m_CooltouchDevice;
            p_ProgFlash.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
            p_ProgFlash.EventStartRun += new EventHandler(this.CatchStartRun);
            p_ProgFlash.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_ProgFlash);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_ProgFlash);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the NoiseTest add.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.NoiseTest p_NoiseTest)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_NoiseTest.m_CooltouchDevice = this.m_CooltouchDevice;
            p_NoiseTest.EventStartRun += new EventHandler(this.CatchStartRun);
            p_NoiseTest.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_NoiseTest);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_NoiseTest);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Before-insertion counterpart of the SelfTest add.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.SelfTest p_SelfTest)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;
            p_SelfTest.m_CooltouchDevice = this.m_CooltouchDevice;
            p_SelfTest.EventStartRun += new EventHandler(this.CatchStartRun);
            p_SelfTest.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_SelfTest);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_SelfTest);
                }
            }

            this.updatePositions();

        }

        /// <summary>
        /// Before-insertion counterpart of the DeviceInfo add.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.DeviceInfo p_DeviceInfo)
        {
            LinkedListNode<TestItem> entry = null;

            TestItem testitem = null;

            p_DeviceInfo.m_CooltouchDevice = this.m_CooltouchDevice;
            p_DeviceInfo.EventStartRun += new EventHandler(this.CatchStartRun);
            p_DeviceInfo.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_DeviceInfo);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_DeviceInfo);
                }
            }

            this.updatePositions();

        }

        /// <summary>
        /// Generic before-insertion counterpart. Items passed as TestItem get no window handle or
        /// monitor-reset wiring.
        /// </summary>
        public void addBeforeTestItem(int p_Position, testprogram.testitem.TestItem p_Testitem)
        {
            LinkedListNode<TestItem> entry = null;
            TestItem testitem = null;
            p_Testitem.m_CooltouchDevice = this.m_CooltouchDevice;
            p_Testitem.EventStartRun += new EventHandler(this.CatchStartRun);
            p_Testitem.EventStopRun += new EventHandler(this.CatchStopRun);

            if ((p_Position < 0) || (p_Position >= this.getItemCount()))
            {
                this.m_TestList.AddFirst(p_Testitem);
            }
            else
            {
                testitem = this.getTestItem(p_Position);
                entry = this.m_TestList.Find(testitem);
                if (entry.Value != null)
                {
                    this.m_TestList.AddBefore(entry, p_Testitem);
                }
            }

            this.updatePositions();
        }

        /// <summary>
        /// Removes the first item whose Position equals p_Position, then renumbers the positions.
        /// Breaking right after Remove avoids continuing to enumerate a modified list.
        /// </summary>
        public void removeTestItem(int p_Position)
        {
            foreach (TestItem testitem in m_TestList)
            {
                if (testitem.Position == p_Position)
                {
                    m_TestList.Remove(testitem);
                    break;
                }
            }
            // Runs even when no item had that Position, so the numbering is consistent after any
            // call.
            this.updatePositions();
        }

        /// <summary>
        /// Removes the given node and renumbers the positions. The node must belong to this list,
        /// otherwise LinkedList.Remove throws.
        /// </summary>
        public void removeTestItem(LinkedListNode<TestItem> p_Position)
        {
            m_TestList.Remove(p_Position);
            this.updatePositions();
        }

        /// <summary>
        /// Swaps the item with the one before it and reports whether it moved. For example, moving
        /// C in A,B,C gives A,C,B. It returns false for an item not in the list or already first.
        /// Position values are not renumbered here, so they keep their old numbers until
        /// updatePositions runs.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool moveUpTestItem(TestItem p_TestItem)
        {
             LinkedListNode<TestItem> entry = null;
             LinkedListNode<TestItem> prev = null;

             entry = this.m_TestList.Find(p_TestItem);

             if ((entry == null) || (entry.Value == null))
             {
                 return false;
             }

             if (entry.Previous == null)
             {
                 return false;
             }

             // remove the entry and insert it in the previous slot
             prev = entry.Previous;
             // Remove by value drops the first node holding this item, which is the same node Find
             // returned. The item is then reinserted in front of its former predecessor.
             m_TestList.Remove(entry.Value);
             m_TestList.AddBefore(prev, entry.Value);

             return true;            
        }

        /// <summary>
        /// Swaps the item with the one after it. For example, moving A in A,B,C gives B,A,C. It
        /// returns false for an item not in the list or already last. Like moveUpTestItem, it
        /// leaves Position values unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool moveDownTestItem(TestItem p_TestItem)
        {
            LinkedListNode<TestItem> entry = null;
            LinkedListNode<TestItem> next = null;

            entry = this.m_TestList.Find(p_TestItem);

            if ((entry == null) || (entry.Value == null))
            {
                return false;
            }

            if (entry.Next == null)
            {
                return false;
            }

            // remove the entry and insert it in the next slot
            next = entry.Next;
            // After the item is removed, reinserting it after its former successor puts it exactly
            // one place later.
            m_TestList.Remove(entry.Value);
            m_TestList.AddAfter(next, entry.Value);

            return true;
        }        

        /// <summary>
        /// Empties the list.
        /// </summary>
        public void clearTestList()
        {
            if (getItemCount() > 0)
            {
                m_TestList.Clear();
            }
        }

        /// <summary>
        /// Returns a new list holding the same item objects. Reordering the copy leaves the
        /// program's order alone, but changing an item through it changes the program's item.
        /// </summary>
        public LinkedList<TestItem> getTestList()
        {
            LinkedList<TestItem> list = null;

            list = new LinkedList<TestItem>();

            foreach (TestItem testitem in m_TestList)
            {
                list.AddLast(testitem);
            }

            return list;
        }

        public int getItemCount()
        {
            return m_TestList.Count;
        }

        /// <summary>
        /// Adopts the caller's list object itself, so later changes through either reference affect
        /// both. The items get no device, handle or event wiring from this call, and their Position
        /// values are not renumbered.
        /// </summary>
        public void setTestList(LinkedList<TestItem> p_TestList)
        {
            m_TestList = p_TestList;
        }

        /// <summary>
        /// Linear search by Position value that returns the first match. When nothing matches,
        /// including on an empty list, a fresh TestItem(0) is returned instead of null, so callers
        /// always get an object.
        /// </summary>
        public TestItem getTestItem(int p_Position)
        {
            if (this.m_TestList.Count > 0)
            {
                foreach (TestItem testitem in this.m_TestList)
                {
                    if (testitem.Position == p_Position)
                    {
                        return testitem;
                    }
                }
            }

            return new TestItem(0);
        }

        /// <summary>
        /// Opens a new result window each call, listing every item's XML test name with its state
        /// text. Only the newest window is remembered in ResultForm.
        /// </summary>
        public void showTestListResult()
        {
            ResultForm = new PassFailItemList();
            

            foreach (TestItem testitem in m_TestList)
            {
                ResultForm.SetTestItem(testitem.XML_TestName, testitem.sState);
            }

            ResultForm.Show();            
        }

        /// <summary>
        /// Closes only the window from the most recent showTestListResult. Nothing happens if none
        /// was ever shown.
        /// </summary>
        public void clearTestListResult()
        {            
            if (ResultForm != null)
            {
                ResultForm.Close();
            }
        }

        /// <summary>
        /// Builds one uTool item from Mode, SubType and a parameter string and appends it. Mode 0
        /// makes a ProgFlash, Mode 2 a TouchPanel and Mode 3 a SetupConfig. Any other Mode makes a
        /// DrawBar. FileName carries either a file name or a comma-separated parameter list,
        /// depending on the mode. Console and log output are off unless the parameters turn logging
        /// on.
        /// </summary>
        public void addUtoolItem(int Mode, int SubType, string FileName, [MarshalAs(UnmanagedType.U1)] bool keepList)
        {
            TouchPanel tp_testitem = null;
            int tempCount;
            string testitem_Name = null;
            string[] buffers, limitBuffers;
            int temp_LoopCount;
            int TempNoise_Meas_Time;
            int temp_SubType;
            ProgFlash utoolprog_testitem = null;
            tp_testitem = null;
            limitBuffers = null;
            buffers = null;
            string[] SensorTestArr = null;

            SetupConfig XmlConfig_testitem = null;
            DrawBar drawbar_testitem = null;
            

            Module1.ConsoleShow("TestProgram::addUtoolItem()");
            // Without keepList the list is emptied first, so the new item becomes the only one.
            if (!keepList)
            {
                clearTestList();
            }

            if (Mode == 0)//program u-tool flash item 
            {
                temp_SubType = SubType;
                // SubType below 10 means program and 10 or above means compare. The last digit
                // selects the limits below. For example, SubType 11 makes "Compare Firmware" with
                // item subtype 1, low limit 1 and high limit 0.
                if (SubType < 10)
                {
                    testitem_Name = "Program Firmware";
                    SubType = 0;
                }
                else
                {
                    testitem_Name = "Compare Firmware";
                    SubType = 1;
                }
                utoolprog_testitem = new ProgFlash((uint)SubType, 0, testitem_Name, this.m_CooltouchDevice);
                utoolprog_testitem.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
                utoolprog_testitem.setEnConsole(false);
                utoolprog_testitem.setEnLog(false);
                // Low/high pairs: 0 or 10 gives 0/0, 1 or 11 gives 1/0, 2 or 12 gives 0/1, and
                // anything else gives 0/2.
                if ((temp_SubType == 0) || (temp_SubType == 10))
                {
                    utoolprog_testitem.setLowLimit(0);
                    utoolprog_testitem.setHighLimit(0);
                }
                else if ((temp_SubType == 1) || (temp_SubType == 11))
                {
                    utoolprog_testitem.setLowLimit(1);
                    utoolprog_testitem.setHighLimit(0);
                }
                else if ((temp_SubType == 2) || (temp_SubType == 12))
                {
                    utoolprog_testitem.setLowLimit(0);
                    utoolprog_testitem.setHighLimit(1);
                }
                else
                {
                    utoolprog_testitem.setLowLimit(0);
                    utoolprog_testitem.setHighLimit(2);
                }
                utoolprog_testitem.setStrValue(FileName);
                // Appended directly, so no StartRun or StopRun wiring and no renumbering take
                // place. Only the monitor-reset event is chained.
                this.m_TestList.AddLast(utoolprog_testitem);
            }
            else if (Mode == 2)
            {
                // Only SubTypes 0 to 3 get their own names. Every other value, including 5 and 7
                // handled below, is named "Show Ref Image".
                if (SubType == 0)
                {
                    testitem_Name = "Calibration";
                }
                else if (SubType == 1)
                {
                    testitem_Name = "Show Touch Data";
                }
                else if (SubType == 2)
                {
                    testitem_Name = "Get X/Y Value";
                }
                else if (SubType == 3)
                {
                    testitem_Name = "Show Gaussian";
                }
                else
                {
                    testitem_Name = "Show Ref Image";
                }
                // This TouchPanel receives the window handle through its constructor, with limits
                // 0/0 and logging off as defaults.
                tp_testitem = new TouchPanel((uint)SubType, 0, testitem_Name, this.m_CooltouchDevice, this.m_WindowHandle);
                tp_testitem.setEnConsole(false);
                tp_testitem.setLowLimit(0);
                tp_testitem.setHighLimit(0);
                tp_testitem.setEnLog(false);
                // For calibration, FileName is "<low limit>,<log flag>". For example, "1,True"
                // gives low limit 1 with logging on. Any other string leaves low limit 0 with
                // logging off.
                if (SubType == 0)
                {
                    //if calibration
                    if(FileName == "1,True")
                    {
                        tp_testitem.setEnLog(true);
                        tp_testitem.setLowLimit(1);
                    }
                    else if(FileName == "1,False")
                    {
                        tp_testitem.setEnLog(false);
                        tp_testitem.setLowLimit(1);
                    }
                    else if(FileName == "0,True")
                    {
                        tp_testitem.setEnLog(true);
                        tp_testitem.setLowLimit(0);
                    }
                    else if(FileName == "0,False")
                    {
                        tp_testitem.setEnLog(false);
                        tp_testitem.setLowLimit(0);
                    }
                    tp_testitem.setStrValue("");
                }
                else if (SubType == 3)
                {
                    //if show gaussian
                    tp_testitem.setEnLog(true);

                    // SubType 3 reads "log,low,high,loops,time". Logging is on only for the exact
                    // text "True" in the first field.
                    buffers = FileName.Split(',');
                    if (buffers.Length > 0 && buffers[0].Length > 0)
                    {
                        if (buffers[0] == "True")
                            tp_testitem.setEnLog(true);
                        else
                            tp_testitem.setEnLog(false);
                    }
                    else
                    {
                        // The string values set in this and the similar fallback branches are
                        // always overwritten by the setStrValue at the end of this case. Low and
                        // high limits set here can be replaced by the fields parsed next.
                        tp_testitem.setEnLog(false);
                        tp_testitem.setLowLimit(9);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("10,100");
                    }

                    if (buffers.Length > 1 && buffers[1].Length > 0)
                    {
                        // Low limit must be 1 to 15, otherwise 9 is used. Negative text makes
                        // Convert.ToUInt32 throw OverflowException.
                        tempCount = (int)Convert.ToUInt32(buffers[1]);
                        if (tempCount < 1 || tempCount > 15)
                            tempCount = 9;
                        tp_testitem.setLowLimit(tempCount);
                    }
                    else
                    {
                        tp_testitem.setLowLimit(9);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("10,100");
                    }

                    if (buffers.Length > 2 && buffers[2].Length > 0)
                    {
                        // High limit must be 0 to 2, otherwise 0 is used; a missing field gives 2.
                        tempCount = (int)Convert.ToUInt32(buffers[2]);
                        if (tempCount < 0 || tempCount > 2)
                            tempCount = 0;
                        tp_testitem.setHighLimit(tempCount);
                    }
                    else
                    {
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("10,100");
                    }

                    // Defaults of 10 loops and a time of 100 apply when the fourth or fifth field
                    // is missing or empty.
                    temp_LoopCount = 10;
                    TempNoise_Meas_Time = 100;

                    if (buffers.Length > 3 && buffers[3].Length > 0)
                    {
                        temp_LoopCount = (int)Convert.ToUInt32(buffers[3]);
                        // Values below 3 are raised to 3; larger values are kept as given.
                        if (temp_LoopCount < 3)
                        {
                            temp_LoopCount = 3;
                        }
                    }

                    if (buffers.Length > 4 && buffers[4].Length > 0)
                    {
                        TempNoise_Meas_Time = (int)Convert.ToUInt32(buffers[4]);
                        if (TempNoise_Meas_Time < 10)
                        {
                            // Values below 10 are raised to 10.
                            TempNoise_Meas_Time = 10;
                        }
                    }

                    // For example, "True,20,1,2,5" gives logging on, low limit 9 (20 is out of
                    // range), high limit 1 and the string value "3,10".
                    tp_testitem.setStrValue(temp_LoopCount.ToString() + "," + TempNoise_Meas_Time.ToString());
                }
                else if (SubType == 5)
                {
                    tp_testitem.setEnLog(true);

                    // SubType 5 uses the same field layout as SubType 3, but with a low-limit
                    // fallback of 3, defaults of 50000 and 30000, and a floor of 10000 for both
                    // numbers.
                    limitBuffers = FileName.Split(',');
                    if (limitBuffers.Length > 0 && limitBuffers[0].Length > 0)
                    {
                        if (limitBuffers[0] == "True")
                            tp_testitem.setEnLog(true);
                        else
                            tp_testitem.setEnLog(false);
                    }
                    else
                    {
                        tp_testitem.setEnLog(false);
                        tp_testitem.setLowLimit(3);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("50000,30000");
                    }

                    if (limitBuffers.Length > 1 && limitBuffers[1].Length > 0)
                    {
                        tempCount = (int)Convert.ToUInt32(limitBuffers[1]);
                        if (tempCount < 1 || tempCount > 15)
                            tempCount = 3;
                        tp_testitem.setLowLimit(tempCount);
                    }
                    else
                    {
                        tp_testitem.setLowLimit(3);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("50000,30000");
                    }

                    if (limitBuffers.Length > 2 && limitBuffers[2].Length > 0)
                    {
                        tempCount = (int)Convert.ToUInt32(limitBuffers[2]);
                        if (tempCount < 0 || tempCount > 2)
                            tempCount = 0;
                        tp_testitem.setHighLimit(tempCount);
                    }
                    else
                    {
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("50000,30000");
                    }

                    // These defaults apply when the fourth or fifth field is missing.
                    temp_LoopCount = 50000;
                    TempNoise_Meas_Time = 30000;

                    if (limitBuffers.Length > 3 && limitBuffers[3].Length > 0)
                    {
                        temp_LoopCount = (int)Convert.ToUInt32(limitBuffers[3]);
                        if (temp_LoopCount < 10000)
                        {
                            temp_LoopCount = 10000;
                        }
                    }

                    if (limitBuffers.Length > 4 && limitBuffers[4].Length > 0)
                    {
                        TempNoise_Meas_Time = (int)Convert.ToUInt32(limitBuffers[4]);
                        if (TempNoise_Meas_Time < 10000)
                        {
                            TempNoise_Meas_Time = 10000;
                        }
                    }

                    // For example, "False,4,2,8000,40000" gives logging off, low limit 4, high
                    // limit 2 and the string value "10000,40000".
                    tp_testitem.setStrValue(temp_LoopCount.ToString() + "," + TempNoise_Meas_Time.ToString());
                }
                else if (SubType == 7)
                {
                    tp_testitem.setEnLog(true);

                    // SubType 7 has the same layout as SubType 5, but the third field is never
                    // read. The high limit stays 0 unless a missing first or second field sets it
                    // to 2.
                    SensorTestArr = FileName.Split(',');
                    if (SensorTestArr.Length > 0 && SensorTestArr[0].Length > 0)
                    {
                        if (SensorTestArr[0] == "True")
                            tp_testitem.setEnLog(true);
                        else
                            tp_testitem.setEnLog(false);
                    }
                    else
                    {
                        tp_testitem.setEnLog(false);
                        tp_testitem.setLowLimit(3);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("50000,30000");
                    }

                    if (SensorTestArr.Length > 1 && SensorTestArr[1].Length > 0)
                    {
                        tempCount = (int)Convert.ToUInt32(SensorTestArr[1]);
                        if (tempCount < 1 || tempCount > 15)
                            tempCount = 3;
                        tp_testitem.setLowLimit(tempCount);
                    }
                    else
                    {
                        tp_testitem.setLowLimit(3);
                        tp_testitem.setHighLimit(2);
                        tp_testitem.setStrValue("50000,30000");
                    }

                    temp_LoopCount = 50000;
                    TempNoise_Meas_Time = 30000;

                    if (SensorTestArr.Length > 3 && SensorTestArr[3].Length > 0)
                    {
                        temp_LoopCount = (int)Convert.ToUInt32(SensorTestArr[3]);
                        if (temp_LoopCount < 10000)
                        {
                            temp_LoopCount = 10000;
                        }
                    }

                    if (SensorTestArr.Length > 4 && SensorTestArr[4].Length > 0)
                    {
                        TempNoise_Meas_Time = (int)Convert.ToUInt32(SensorTestArr[4]);
                        if (TempNoise_Meas_Time < 10000)
                        {
                            TempNoise_Meas_Time = 10000;
                        }
                    }

                    // For example, "True,3,x,20000,15000" gives low limit 3, high limit 0 and the
                    // string value "20000,15000"; the "x" is ignored.
                    tp_testitem.setStrValue(temp_LoopCount.ToString() + "," + TempNoise_Meas_Time.ToString());
                }
                else
                {
                    // SubTypes 1, 2, 4, 6 and any value above 7 take no parameters.
                    tp_testitem.setStrValue("");
                }
                this.m_TestList.AddLast(tp_testitem);
            }
            else if (Mode == 3)
            {
                // Same program/compare split as Mode 0. The last digit picks the low limit, and
                // the tens 20 and 21 also set the high limit to 1.
                temp_SubType = SubType;
                if (SubType < 10)
                {
                    testitem_Name = "Program Flash (XML)";
                    SubType = 0;
                }
                else
                {
                    testitem_Name = "Compare Flash (XML)";
                    SubType = 1;
                }
                XmlConfig_testitem = new SetupConfig((uint)SubType, 0, testitem_Name, this.m_CooltouchDevice);
                XmlConfig_testitem.EventMonitorReset += new EventHandler(this.CatchMonitorReset);
                XmlConfig_testitem.setEnConsole(false);
                XmlConfig_testitem.setEnLog(false);
                // Low limit 0 for 0, 10 or 20, 1 for 1, 11 or 21, and 2 otherwise. For example,
                // SubType 21 gives "Compare Flash (XML)" with low limit 1 and high limit 1.
                if ((temp_SubType == 0) || (temp_SubType == 10) || (temp_SubType == 20))
                {
                    XmlConfig_testitem.setLowLimit(0);
                }
                else if ((temp_SubType == 1) || (temp_SubType == 11) || (temp_SubType == 21))
                {
                    XmlConfig_testitem.setLowLimit(1);
                }
                else 
                {
                    XmlConfig_testitem.setLowLimit(2);
                }
                XmlConfig_testitem.setHighLimit(0);
                if ((temp_SubType == 20) || (temp_SubType == 21))
                {
                    XmlConfig_testitem.setHighLimit(1);
                }               
                XmlConfig_testitem.setStrValue(FileName);
                this.m_TestList.AddLast(XmlConfig_testitem);
            }
            else//drawbar
            {
                // Every Mode other than 0, 2 or 3, including negative values, gets a draw test
                // with low limit 10 and high limit 300.
                testitem_Name = "Draw Test";
                drawbar_testitem = new DrawBar(0, 0, testitem_Name, this.m_CooltouchDevice);
                drawbar_testitem.setEnConsole(false);
                drawbar_testitem.setEnLog(false);
                drawbar_testitem.setHighLimit(300);
                drawbar_testitem.setLowLimit(10);
                drawbar_testitem.setStrValue(FileName);
                this.m_TestList.AddLast(drawbar_testitem);
            }

            // Set after any mode, even when the list was kept.
            this.m_IsUtoolMode = true;
        }

        /// <summary>
        /// Writes the list as XML under a TestProgram root. Each item gets a TestItem element with
        /// TestType, TestName, EnableConsole and EnableLog. Items of the listed classes also get
        /// SubType, all numeric limits and StrValue. Other classes, such as a plain TestItem, get
        /// only the first four, and loadProgram then leaves their limits at class defaults. The
        /// stream is written but not closed.
        /// </summary>
        public void saveProgram(FileStream p_File)
        {
            XmlDocument document = null;
            XmlElement root = null;
            XmlElement tmp = null;
            Module1.ConsoleShow("TestProgram::saveProgram()");
            document = new XmlDocument();

            // The program name is escaped, so a name holding a quote, '<' or '&' reads back as it is.
            document.LoadXml(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<TestProgram name=\"" + System.Security.SecurityElement.Escape(getProgramName()) + "\">" +
                "</TestProgram>"
                );

            root = document.DocumentElement;
                                    
            tmp = document.CreateElement("Title");                       

            foreach (TestItem testitem in m_TestList)
            {
                tmp = document.CreateElement("TestItem");
                // root.LastChild is the TestItem element just appended, and each field below is
                // added inside it.
                root = document.DocumentElement;
                root.AppendChild(tmp);

                root = document.DocumentElement;
                // Takes the third dot-separated part of the full type name. For example,
                // "testprogram.testitem.DrawBar" gives "DrawBar". This works only while item
                // classes keep that three-part full name.
                String classname = testitem.GetType().ToString();
                char[] sep = { '.' };
                String[] buffers = classname.Split(sep);
                // For these three types, the item itself supplies the stored type name, for
                // example one that loadProgram maps back through its OpenShort_Adv or
                // NoiseTest_Adv cases.
                if (buffers[2] == "OpenShort" || buffers[2] == "NoiseTest" || buffers[2] == "ShortCheck")
                {
                    buffers[2] = testitem.getXmlTestType();
                }
                tmp = document.CreateElement("TestType");
                tmp.InnerText = buffers[2];
                root.LastChild.AppendChild(tmp);

                tmp = document.CreateElement("TestName");
                tmp.InnerText = testitem.getTestName();
                root.LastChild.AppendChild(tmp);

                tmp = document.CreateElement("EnableConsole");
                // bool.ToString writes "True" or "False", which Convert.ToBoolean in loadProgram
                // accepts.
                tmp.InnerText = testitem.enConsole.ToString();
                root.LastChild.AppendChild(tmp);

                tmp = document.CreateElement("EnableLog");
                tmp.InnerText = testitem.enLog.ToString();
                root.LastChild.AppendChild(tmp);

                // Compares the short class name exactly and with case, so a new item class needs
                // an entry here for its limits to be saved.
                if (
                string.Compare(testitem.GetType().Name, "ConnepelreVan") == 0 ||
                    string.Compare(testitem.GetType().Name, "DeviceInfo") == 0 ||
                    string.Compare(testitem.GetType().Name, "OpenShort") == 0 ||
                    string.Compare(testitem.GetType().Name, "OpenShort_Adv") == 0 ||
                    string.Compare(testitem.GetType().Name, "OpenShort_Cell") == 0 ||
                    string.Compare(testitem.GetType().Name, "NoiseTest") == 0 ||
                    string.Compare(testitem.GetType().Name, "NoiseTest_Adv") == 0 ||                                        
                    string.Compare(testitem.GetType().Name, "ProgFlash") == 0 ||
                    string.Compare(testitem.GetType().Name, "SetupConfig") == 0 ||
                    string.Compare(testitem.GetType().Name, "DrawBar") == 0 ||
                    string.Compare(testitem.GetType().Name, "SetupPIDVID") == 0 ||
                    string.Compare(testitem.GetType().Name, "TouchPanel") == 0 ||
                    string.Compare(testitem.GetType().Name, "PanelShift") == 0 ||
                    string.Compare(testitem.GetType().Name, "ShortCheck") == 0 ||
                    string.Compare(testitem.GetType().Name, "BarCodeInfo") == 0 ||
                    string.Compare(testitem.GetType().Name, "SelfTest") == 0 || 
                    string.Compare(testitem.GetType().Name, "ProgBridgeFlash") == 0
                )
                {
                    tmp = document.CreateElement("SubType");
                    // The presence of SubType is what makes loadProgram read all the following
                    // fields. All of them must be written together or none.
                    tmp.InnerText = testitem.SubType.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("LowLimit");
                    tmp.InnerText = testitem.LowLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("HighLimit");
                    tmp.InnerText = testitem.HighLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("CSLimit");
                    tmp.InnerText = testitem.CSLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("CDLimit");
                    tmp.InnerText = testitem.CDLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("CSEdgeLimit");
                    tmp.InnerText = testitem.CSEdgeLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("CDEdgeLimit");
                    tmp.InnerText = testitem.CDEdgeLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICEdgeChannel0");
                    tmp.InnerText = testitem.ICEdgeChannel0.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICEdgeChannel1");
                    tmp.InnerText = testitem.ICEdgeChannel1.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICEdgeChannel2");
                    tmp.InnerText = testitem.ICEdgeChannel2.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICEdgeLimit");
                    tmp.InnerText = testitem.ICEdgeLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("Limit");
                    tmp.InnerText = testitem.Limit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("DotNumLimit");
                    tmp.InnerText = testitem.DotNumLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("DriveNumLimit");
                    tmp.InnerText = testitem.DriveNumLimit.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICNode0");
                    tmp.InnerText = testitem.ICNode0.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("ICNode1");
                    tmp.InnerText = testitem.ICNode1.ToString();
                    root.LastChild.AppendChild(tmp);

                    tmp = document.CreateElement("StrValue");
                    tmp.InnerText = testitem.StrValue;
                    root.LastChild.AppendChild(tmp);
                }
            }

            // A null encoding makes XmlTextWriter write UTF-8, matching the declaration in the
            // root text. The writer is not closed, so the caller's stream stays open.
            System.Xml.XmlTextWriter xmlwriter = new System.Xml.XmlTextWriter(p_File, null);
            xmlwriter.Formatting = System.Xml.Formatting.Indented;
            document.Save(xmlwriter);
        }

        /// <summary>
        /// Reads back a plan as saveProgram writes it: the root's name attribute becomes the
        /// program name, and each TestItem element becomes an item of the class its TestType names
        /// (OpenShort_Adv and OpenShort_Cell are OpenShort items, NoiseTest_Adv a NoiseTest item),
        /// appended through that class's add method so that it gets this program's device and
        /// events. Numbers are read with the current culture, as saveProgram writes them. An
        /// element without the limit fields keeps the defaults of its class for them. The stream
        /// is not closed here.
        /// </summary>
        public void loadProgram(FileStream p_File)
        {
            XmlDocument document = null;
            XmlElement root = null;
            TestItem testitem = null;
            string testType = null;
            string testName = null;
            uint subType;
            int position;
            Module1.ConsoleShow("TestProgram::loadProgram()");
            document = new XmlDocument();
            // Reads from the stream's current position, and malformed XML makes XmlDocument.Load
            // throw. Loaded items are appended to the existing list, which is not cleared first.
            document.Load(p_File);

            root = document.DocumentElement;
            setProgramName(root.GetAttribute("name"));

            // Only direct TestItem children of the root are read, in document order.
            foreach (XmlElement element in root.SelectNodes("TestItem"))
            {
                // TestType, TestName, EnableConsole and EnableLog must exist; a missing one makes
                // the InnerText access throw NullReferenceException.
                testType = element["TestType"].InnerText;
                testName = element["TestName"].InnerText;
                subType = 0;
                if (element["SubType"] != null)
                    subType = Convert.ToUInt32(element["SubType"].InnerText);
                // Using the current count as the position sends every item down the append path.
                // For example, the third element sees count 2 and becomes position 2, so file
                // order is kept.
                position = getItemCount();

                // Each class goes through its own overload, which wires its events; BarCodeInfo,
                // like a plain TestItem, has only the generic one.
                switch (testType)
                {
                    case "ConnepelreVan":
                        ConnepelreVan connepelreVan = new ConnepelreVan(subType, position, testName);
                        addAfterTestItem(position, connepelreVan);
                        testitem = connepelreVan;
                        break;
                    case "DeviceInfo":
                        DeviceInfo deviceInfo = new DeviceInfo(subType, position, testName);
                        addAfterTestItem(position, deviceInfo);
                        testitem = deviceInfo;
                        break;
                    case "ShortCheck":
                        ShortCheck shortCheck = new ShortCheck(subType, position, testName);
                        addAfterTestItem(position, shortCheck);
                        testitem = shortCheck;
                        break;
                    case "OpenShort":
                    case "OpenShort_Adv":
                    case "OpenShort_Cell":
                        OpenShort openShort = new OpenShort(subType, position, testName);
                        addAfterTestItem(position, openShort);
                        testitem = openShort;
                        break;
                    case "NoiseTest":
                    case "NoiseTest_Adv":
                        NoiseTest noiseTest = new NoiseTest(subType, position, testName);
                        addAfterTestItem(position, noiseTest);
                        testitem = noiseTest;
                        break;
                    case "ProgFlash":
                        ProgFlash progFlash = new ProgFlash(subType, position, testName);
                        addAfterTestItem(position, progFlash);
                        testitem = progFlash;
                        break;
                    case "SetupConfig":
                        SetupConfig setupConfig = new SetupConfig(subType, position, testName);
                        addAfterTestItem(position, setupConfig);
                        testitem = setupConfig;
                        break;
                    case "DrawBar":
                        DrawBar drawBar = new DrawBar(subType, position, testName);
                        addAfterTestItem(position, drawBar);
                        testitem = drawBar;
                        break;
                    case "SetupPIDVID":
                        SetupPIDVID setupPIDVID = new SetupPIDVID(subType, position, testName);
                        addAfterTestItem(position, setupPIDVID);
                        testitem = setupPIDVID;
                        break;
                    case "TouchPanel":
                        TouchPanel touchPanel = new TouchPanel(subType, position, testName);
                        addAfterTestItem(position, touchPanel);
                        testitem = touchPanel;
                        break;
                    case "PanelShift":
                        PanelShift panelShift = new PanelShift(subType, position, testName);
                        addAfterTestItem(position, panelShift);
                        testitem = panelShift;
                        break;
                    case "SelfTest":
                        SelfTest selfTest = new SelfTest(subType, position, testName);
                        addAfterTestItem(position, selfTest);
                        testitem = selfTest;
                        break;
                    case "ProgBridgeFlash":
                        ProgBridgeFlash progBridgeFlash = new ProgBridgeFlash(subType, position, testName);
                        addAfterTestItem(position, progBridgeFlash);
                        testitem = progBridgeFlash;
                        break;
                    case "BarCodeInfo":
                        testitem = new BarCodeInfo(subType, position, testName);
                        addAfterTestItem(position, testitem);
                        break;
                    // saveProgram names a plain TestItem "TestItem".
                    default:
                        testitem = new TestItem(subType, position, testName);
                        addAfterTestItem(position, testitem);
                        break;
                }

                // Records the saved name on the item when its class has another name, for example
                // OpenShort_Adv read into an OpenShort.
                if (testType != testitem.GetType().Name)
                    testitem.setTestType(testType);
                testitem.setEnConsole(Convert.ToBoolean(element["EnableConsole"].InnerText));
                testitem.setEnLog(Convert.ToBoolean(element["EnableLog"].InnerText));

                // Once SubType is present, every limit field and StrValue must be present too, or
                // the missing one throws.
                if (element["SubType"] != null)
                {
                    testitem.setLowLimit(Convert.ToDouble(element["LowLimit"].InnerText));
                    testitem.setHighLimit(Convert.ToDouble(element["HighLimit"].InnerText));
                    testitem.setCSLimit(Convert.ToInt32(element["CSLimit"].InnerText));
                    testitem.setCDLimit(Convert.ToInt32(element["CDLimit"].InnerText));
                    testitem.setCSEdgeLimit(Convert.ToInt32(element["CSEdgeLimit"].InnerText));
                    testitem.setCDEdgeLimit(Convert.ToInt32(element["CDEdgeLimit"].InnerText));
                    testitem.setICEdgeChannel0(Convert.ToInt32(element["ICEdgeChannel0"].InnerText));
                    testitem.setICEdgeChannel1(Convert.ToInt32(element["ICEdgeChannel1"].InnerText));
                    testitem.setICEdgeChannel2(Convert.ToInt32(element["ICEdgeChannel2"].InnerText));
                    testitem.setICEdgeLimit(Convert.ToInt32(element["ICEdgeLimit"].InnerText));
                    testitem.setLimit(Convert.ToInt32(element["Limit"].InnerText));
                    testitem.setDotNumLimit(Convert.ToInt32(element["DotNumLimit"].InnerText));
                    testitem.setDriveNumLimit(Convert.ToInt32(element["DriveNumLimit"].InnerText));
                    testitem.setICNode0(Convert.ToInt32(element["ICNode0"].InnerText));
                    testitem.setICNode1(Convert.ToInt32(element["ICNode1"].InnerText));
                    testitem.setStrValue(element["StrValue"].InnerText);
                }
            }
        }

        /// <summary>
        /// The run that Execute starts. Each item in list order is reset, executed and counted
        /// into Tested, Passed and Failed; its verdict and, if enabled, its console text go to the
        /// console, and its line and, if enabled, its log to the datalog, which the items also
        /// write to. An item that throws fails with the exception's message. A pause stops the run
        /// before the next item, and a run of a batch file stops at the first failure unless told
        /// not to. With m_DoPreTest the panel is checked and calibrated first.
        /// </summary>
        private void WorkerThread()
        {
            int[] globalAllImg = null;
            int[] globalWindowImg = null;
            string errorMsg = "";
            StreamWriter log = null;

            Module1.ConsoleShow("TestProgram::WorkerThread()");
            m_ProgramState = tPState.PSTATE_BUSY;
            Module1.g_RunBatchFile = m_RunBatchFile;
            // A datalog exists only after StartLot. It is used if its writer is already open or
            // Open succeeds; otherwise the run writes no log at all.
            if (m_Datalog != null && (m_Datalog.Writer != null || m_Datalog.Open()))
            {
                log = m_Datalog.Writer;
                // Each run begins its log section with a timestamp and the program name.
                log.WriteLine("[" + DateTime.Now + "] " + m_ProgramName);
            }
            // The pre-test uses the first item only as a handle for the device image source and
            // text output. On failure the state becomes ERROR, so the loop below stops before the
            // first item and nothing is counted.
            if (m_DoPreTest && m_TestList.Count > 0 && !DoPreTest(ref globalAllImg, ref globalWindowImg, m_TestList.First.Value, ref errorMsg))
            {
                m_Console += errorMsg + Environment.NewLine;
                m_ProgramState = tPState.PSTATE_ERROR;
            }

            foreach (TestItem testitem in m_TestList)
            {
                // This is where a Pause, or an ERROR from the pre-test, takes effect: the item
                // that was running has finished, and the next one is not started.
                if (m_ProgramState != tPState.PSTATE_BUSY)
                    break;
                // Resetting first clears the previous run's result, so each verdict belongs to
                // this run.
                testitem.Reset();
                // Items write their own lines to the same writer as this loop, so their output
                // sits between the program's per-item lines.
                testitem.m_SaveFileStream = log;
                try
                {
                    testitem.Execute();
                }
                catch (Exception e)
                {
                    // A thrown exception counts as a failure instead of ending the thread, so the
                    // items after it still run.
                    testitem.m_TestState = t_TState.Fail;
                    testitem.m_ErrorMsg = e.Message;
                }

                // Every item that ran counts once, and any state other than Pass counts as failed.
                m_Tested++;
                if (testitem.m_TestState == t_TState.Pass)
                    m_Passed++;
                else
                    m_Failed++;
                // Adds a "<name> : <state>" line per item; the item's own console text follows it
                // only when enabled.
                m_Console += testitem.getTestName() + " : " + testitem.sState + Environment.NewLine;
                if (testitem.enConsole)
                    m_Console += testitem.getConsole();
                if (log != null)
                {
                    // One comma-separated line per item: position, name, state, error code and
                    // error message. Commas inside the message are not escaped.
                    log.WriteLine(testitem.Position + "," + testitem.getTestName() + "," + testitem.sState + "," + testitem.m_ErrorCode + "," + testitem.m_ErrorMsg);
                    if (testitem.enLog)
                        log.Write(testitem.m_LogContent);
                }
                // With a batch file and no-stop off, the first item that does not pass ends the
                // run. With no-stop on, all items run.
                if (testitem.m_TestState != t_TState.Pass && m_RunBatchFile && !m_RunBatch_NoStop)
                    break;
            }

            // Flushing lets the lines be read from the file before StopLot closes it.
            if (log != null)
                log.Flush();
            // Detaching here assumes the device was set, since m_CooltouchDevice is used without a
            // check.
            if (m_DisconnectWhenDone)
                m_CooltouchDevice.ControllerDetach();
            // A paused or failed run keeps its state so the caller can see why it ended. Only an
            // uninterrupted run returns to OFFLINE.
            if (m_ProgramState == tPState.PSTATE_BUSY)
                m_ProgramState = tPState.PSTATE_OFFLINE;
        }

        /// <summary>
        /// Whether the device is open and a touch panel answers on it: a frame with a cell that is
        /// not 0.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool CheckTPExist()
        {
            // Sized for the full frame, as ControllerGetImg fills.
            int[] frame = new int[m_CooltouchDevice.FrameWidth * m_CooltouchDevice.FrameHeight];

            // The && chain stops at the first false, so no image is read from a device that is not
            // attached. A frame of all zeros counts as no panel.
            return m_CooltouchDevice.m_HidTouch.isDeviceAttached() && m_CooltouchDevice.ControllerGetImg(frame, true) && Array.Exists(frame, value => value != 0);
        }

        /// <summary>
        /// Reads the reference frame of the device into p_globalAllImg, and the cells of its
        /// channel window (FirstCS..LastCS by FirstCD..LastCD) into p_globalWindowImg, then selects
        /// the processing data again.
        /// </summary>
        public void GetInitRefImage(ref int[] p_globalAllImg, ref int[] p_globalWindowImg, TestItem p_TestItem)
        {
            // Example: FirstCS 2 and LastCS 5 give width 4, and FirstCD 1 and LastCD 3 give height
            // 3. With a FrameWidth of 10, row 0 of the window copies 4 values from index 12 and
            // row 1 from index 22.
            CooltouchDevice device = m_CooltouchDevice;
            int width = device.LastCS - device.FirstCS + 1;
            int height = device.LastCD - device.FirstCD + 1;

            p_TestItem.MOD_SetImageSrc((int)SHOW_TOUCH_DATA_TYPE.REFERENCE_DATA, true);
            p_globalAllImg = new int[device.FrameWidth * device.FrameHeight];
            p_globalWindowImg = new int[width * height];
            // When the read fails, both arrays stay filled with zeros, as freshly made arrays are.
            if (device.ControllerGetImg(p_globalAllImg, true))
            {
                for (int cd = 0; cd < height; cd++)
                    Array.Copy(p_globalAllImg, (device.FirstCD + cd) * device.FrameWidth + device.FirstCS, p_globalWindowImg, cd * width, width);
            }
            p_TestItem.MOD_SetImageSrc((int)SHOW_TOUCH_DATA_TYPE.PROCESSING_DATA, true);
        }

        #region Event Handling
        /// <summary>
        /// Forwards an item's monitor-reset to EventTPMonitorReset, with this program as sender and
        /// empty arguments. Copying the delegate to a local first keeps an unsubscribe between the
        /// check and the call from causing a null call.
        /// </summary>
        public void CatchMonitorReset(object Sender, EventArgs e)
        {
            EventHandler handler = EventTPMonitorReset;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Forwards any wired item's start event, replacing the sender with this program.
        /// </summary>
        public void CatchStartRun(object Sender, EventArgs e)
        {
            EventHandler handler = EventStartRun;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// Forwards any wired item's stop event the same way.
        /// </summary>
        public void CatchStopRun(object Sender, EventArgs e)
        {
            EventHandler handler = EventStopRun;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion


        #region help Functions
        /// <summary>
        /// Measures golden values with a temporary NoiseTest and OpenShort on the current device
        /// and writes them to ptool_golden_limit.ini in the current path. It returns true only when
        /// the model check passes, both golden steps succeed and the file is written. Only that
        /// path moves the state on, to GOODGOLDEN. Both temporary items are disposed on every path.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SaveGoldenFile()
        {
            int i = 0;
            string strWrite = "";
            string cdLine = "";
            int item;
            string line;
            NoiseTest noiseTest = null;
            OpenShort openShort = null;
            uint temp_Raw;
            ushort temp_CS;
            ushort temp_CD;
            int csCount;
            int cdCount;
            
            StreamWriter goldenFile;

            string filePath;

            bool modelCheckFailed = false;
            
            Module1.ConsoleShow("TestProgram::SaveGoldenFile()");
            
            bool rc = false;
            //clear the message
            m_ProgramState = tPState.PSTATE_BUSY;
            // The console holds only this save's text, starting with the noise step's output.
            if (0 < m_Console.Length)
                m_Console = "";            

            // Both temporary items use the current device, so it must be set before this call.
            noiseTest = new NoiseTest(0,0,"",this.m_CooltouchDevice);
            openShort = new OpenShort(0,1,"",this.m_CooltouchDevice);

            // A positive CheckModel result means no golden file is made, and false is returned.
            if(noiseTest.CheckModel() > 0)
                modelCheckFailed = true;

            if(modelCheckFailed)
            {
                noiseTest.Dispose();
                openShort.Dispose();
                rc = false;
            }
            else
            {
                // Noise values are measured before open/short values. If the noise step fails, the
                // open/short step is never run.
                rc = noiseTest.NoiseGolden();
                if (false == rc)
                {
                    noiseTest.Dispose();
                    openShort.Dispose();

                    rc=false;
                    return rc;
                }
                else
                {
                    m_Console += noiseTest.getConsole();            

                    rc = openShort.OpenShortGolden();                                        
                    if(false==rc)
                    {
                        noiseTest.Dispose();
                        openShort.Dispose();

                        rc=false;
                        return rc;            
                    }
                    else
                    {
                        m_Console += openShort.getConsole();
                        // Module1.AppendCurrentPath builds the file path. StreamWriter with only a
                        // path replaces any existing file with this name.
                        filePath = Module1.AppendCurrentPath("ptool_golden_limit.ini");

                        goldenFile = new System.IO.StreamWriter(filePath);

                        // These counts fix how many comma-separated values each line gets and how
                        // many CD_ lines each raw section has.
                        csCount = 127;
                        cdCount = 79;
                        
                        // Pass 0 writes the [OPEN_SHORT] section and pass 1 the [NOISE] section.
                        // The raw sections follow after this loop.
                        for(item = 0; item < 2; item++)
                        {
                            if(item == 0)
                            {
                                line = "[OPEN_SHORT]";        
                                goldenFile.WriteLine(line);

                                // State 0 writes the averages and state 1 the standard deviations,
                                // each as one CS line and one CD line.
                                for(int state = 0; state < 2; state++)
                                {
                                    if(state == 0)
                                    {
                                        line = "CS_AVG=";
                                        cdLine = "CD_AVG=";
                                    }
                                    else
                                    {
                                        line = "CS_STD=";
                                        cdLine = "CD_STD=";
                                    }

                                    for(i = 0; i < csCount; i++)
                                    {
                                        temp_CS = openShort.get_CS_Golden(state, i);
                                        strWrite = temp_CS.ToString("d");

                                        // A comma follows every value but the last. With three
                                        // values a, b and c, the line reads "CS_AVG=a,b,c".
                                        if(i < csCount - 1)
                                        {
                                            strWrite = strWrite + ",";
                                        }

                                        line = line + strWrite;
                                    }

                                    goldenFile.WriteLine(line);

                                    for(i = 0; i < cdCount; i++)
                                    {   
                                        temp_CD = openShort.get_CD_Golden(state, i);
                                        strWrite = temp_CD.ToString("d");

                                        if(i < cdCount - 1)
                                        {
                                            strWrite = strWrite + ",";
                                        }

                                        cdLine = cdLine + strWrite;
                                    }
                                    
                                    goldenFile.WriteLine(cdLine);
                                }
                            }
                            else
                            {
                                line = "[NOISE]";            
                                goldenFile.WriteLine(line);

                                // State 0 writes CS_MIN and state 1 writes CS_MAX. The noise
                                // section has no CD lines.
                                for(int state = 0; state < 2; state++)
                                {
                                    if(state == 0)
                                        line = "CS_MIN=";
                                    else
                                        line = "CS_MAX=";

                                    for(i = 0; i < csCount; i++)
                                    {
                                        strWrite = noiseTest.get_CS_Golden(state,i).ToString("d");

                                        if(i < csCount - 1)
                                        {
                                            strWrite = strWrite + ",";
                                        }
                                        line = line + strWrite;
                                    }

                                    goldenFile.WriteLine(line);
                                }
                            }
                        }

                        // fs 0 writes [RAW_AVG] and fs 1 writes [RAW_STD]. Each gets lines CD_0 to
                        // CD_78, with the CS values of that row.
                        for(int fs=0; fs<2; fs++)
                        {
                            if(fs==0)
                                line = "[RAW_AVG]";
                            else
                                line = "[RAW_STD]";
                                
                            goldenFile.WriteLine(line);
                            for(int cd=0; cd<cdCount; cd++)
                            {
                                // A key such as "CD_5=" holds the row's values as comma-separated
                                // integers.
                                line = "CD_" + cd.ToString("d") + "=";
                            
                                for(int cs=0; cs<csCount; cs++)
                                {
                                    temp_Raw = openShort.get_Raw_Golden(fs, cs, cd);
                                    strWrite = temp_Raw.ToString("d");

                                    if(cs < csCount - 1)
                                    {
                                        strWrite = strWrite + ",";
                                    }

                                    line = line + strWrite;
                                }

                                goldenFile.WriteLine(line);
                            }
                        }

                        // The file is closed before the state is set, so a caller that sees
                        // GOODGOLDEN can read the complete file.
                        goldenFile.Close();  
                        rc = true;
                        m_ProgramState = tPState.PSTATE_GOODGOLDEN;
                        m_Console += ">> PASS <<";

                        openShort.Dispose();
                        noiseTest.Dispose();
                    }
                }
            }

            return rc;
        }

        /// <summary>
        /// Wakes the device, confirms that a panel answers and runs a calibration, then reads the
        /// reference image. On failure the message goes to p_ErrorMsg and the item's rich text, and
        /// false is returned.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        private bool DoPreTest(ref int[] p_globalAllImg, ref int[] p_globalWindowImg, TestItem p_TestItem, ref string p_ErrorMsg)
        {
            int timeout;            

            this.m_CooltouchDevice.m_HidTouch.WakeUp_Device();
            //should be power on mode       
            if (!CheckTPExist())
            {
                p_ErrorMsg = "Warning : There is no TP. Please check the device.";
                p_TestItem.SetRichText(p_ErrorMsg, true);
                return false;
            }
            else
            {
                timeout = 0;

                p_TestItem.SetRichText("Start Calibration ... ", true);
                // The command argument is passed on as given.
                this.m_CooltouchDevice.ControllerSendCommand(this.m_CooltouchDevice.m_HidTouch, CooltouchDevice.CMD_CALIBRATION, 0xFF);
                // After the command, a Sleep(1000) runs, then up to 30 checks of
                // CalibrationOnGoing with a Sleep(1000) after each, then one more Sleep(1000).
                Module1.Sleep(1000);
                while (this.m_CooltouchDevice.CalibrationOnGoing() != 0 && timeout < 30)
                {
                    timeout++;
                    Module1.Sleep(1000);
                }
                Module1.Sleep(1000);
                // Reaching 30 checks counts as a timeout, even if calibration ended during the
                // last wait. For example, if it ends after 5 checks, timeout is 5 and the
                // reference image is read.
                if (timeout < 30)
                {
                    // get raw again
                    this.GetInitRefImage(ref p_globalAllImg, ref p_globalWindowImg, p_TestItem);
                }
                else
                {
                    p_ErrorMsg = "Error : Calibration is timeout !!";
                    p_TestItem.SetRichText(p_ErrorMsg, true);
                    return false;
                }
            }

            return true;
        }      
        #endregion

        #region Properties
        /// <summary>
        /// Setting this affects only items added afterwards, because the add methods copy the
        /// reference at the time of adding.
        /// </summary>
        public CooltouchDevice CooltouchDevice
        {
            get
            {
                return m_CooltouchDevice;
            }
            set
            {
                m_CooltouchDevice = value;
            }
        }

        /// <summary>
        /// Also set by DefProgress, which passes the control on to the items.
        /// </summary>
        public ProgressBar progressBar
        {
            get
            {
                return m_progressBar;
            }
            set
            {
                m_progressBar = value;
            }
        }

        public RichTextBox richTextBox
        {
            get
            {
                return m_richTextBox;
            }
            set
            {
                m_richTextBox = value;
            }
        }

        /// <summary>
        /// A setter lets the caller overwrite the counter; WorkerThread increments the same field.
        /// </summary>
        public ushort Tested
        {
            get
            {
                return m_Tested;
            }
            set
            {
                m_Tested = value;
            }
        }

        /// <summary>
        /// Counts items whose state was Pass.
        /// </summary>
        public ushort Passed
        {
            get
            {
                return m_Passed;
            }
            set
            {
                m_Passed = value;
            }
        }

        /// <summary>
        /// Counts every item that ran without ending in Pass, including items that threw.
        /// </summary>
        public ushort Failed
        {
            get
            {
                return m_Failed;
            }
            set
            {
                m_Failed = value;
            }
        }

        /// <summary>
        /// Read by the add methods for PanelShift and DrawBar, and by addUtoolItem for TouchPanel,
        /// each time an item is created or added.
        /// </summary>
        public IntPtr WindowHandle
        {
            get
            {
                return m_WindowHandle;
            }
            set
            {
                m_WindowHandle = value;
            }
        }

        public bool m_UpdateStatus;

        #region For uTool
        /// <summary>
        /// Filled by getPIDVID from the customer PID/VID item; all four are 0 when no such item
        /// exists.
        /// </summary>
        public double m_DefinedPID;
        public double m_DefinedVID;
        public double m_DefinedPID_DBG;
        public double m_DefinedBootTime;

        public static bool m_SaveIDInLog;
        /// <summary>
        /// Static, so the setting is shared by every TestProgram. When true, WorkerThread runs the
        /// pre-test before the first item.
        /// </summary>
        public static bool m_DoPreTest;
        public static bool m_UseFileDispatcher;
        public static bool m_FtpServer;

        /// <summary>
        /// Set by addUtoolItem after it adds an item.
        /// </summary>
        public bool m_IsUtoolMode;

        public string m_BarCode;
        /// <summary>
        /// Both are cleared by the constructor.
        /// </summary>
        public bool m_BarCodeScanned;
        public string m_DefineXmlFullName;
        public string m_DefineBinFullName;

        public int m_UpdateOption;
        public int m_Noise_Th_Max;
        public int m_Noise_Meas_Time;
        public int m_RefImage_Max;
        public int m_RefImage_Min;
        #endregion

        #region thread region

        #region Private Variables
        /// <summary>
        /// Replaced by each Execute call; Execute polls it until the run ends.
        /// </summary>
        private Thread m_WorkerThread;
        /// <summary>
        /// Written by Execute before the thread starts and read only by WorkerThread.
        /// </summary>
        private bool m_DisconnectWhenDone;
        /// <summary>
        /// When true, a failing item stops the run, unless m_RunBatch_NoStop is also true.
        /// </summary>
        private bool m_RunBatchFile;
        private bool m_RunBatch_NoStop;
        private bool m_GlobalReferenceBeSet = false;
        #endregion

        #endregion
        #endregion
    }
}
