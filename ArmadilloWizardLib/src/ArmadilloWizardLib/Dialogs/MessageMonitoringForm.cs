/*
 * Shows a live log of an AGMManager's traffic in two list boxes and lets the user send commands to
 * the AGMs the manager has selected. Assigning the AGMManager property subscribes six manager
 * events. Each handler checks its list's pause flag, prefixes the AGM name and appends the line on
 * the UI thread through Invoke. Sentence sends and receives go to the messages list, while file
 * packets, port data and transfer status go to the data list. A context menu shared by both lists
 * saves them to one text file or clears them. The test box sends typed text or two fixed queries,
 * and closing the form detaches the events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;

using NMEAToolkit;
using NMEAToolkit.Commands;

using GarlaRo;
using GarlaRo.Themes;
using GarlaRo.Dialogs;
using ArmadilloWizardLib.Comm;
using ArmadilloWizardLib.Dialogs;

namespace ArmadilloWizardLib.Dialogs
{
    /// <summary>
    /// The form holds one AGMManager reference at a time, replaced only through the write-only
    /// AGMManager property, and owns its designer-built controls through components.
    /// </summary>
    public class MessageMonitoringForm : Form
    {
        /// <summary>
        /// Passed as the third argument of AGMInfo._PacketToString by all three packet handlers, so
        /// changing it changes how every packet line in the data list is rendered.
        /// </summary>
        static int MAX_PACKET_TO_DUMP = 30;


        /// <summary>
        /// Its signature matches AddStringToMessageListBox and AddStringToDataListBox, so either
        /// one can be wrapped and passed to Control.Invoke with an object array of { agm, text }.
        /// </summary>
        public delegate void AGMStringInvoke(AGMInfo agm, string s);

        /// <summary>
        /// Set this only through the AGMManager property, so event subscriptions always follow the
        /// stored reference.
        /// </summary>
        protected AGMManager _agmManager;

        /// <summary>
        /// The pause buttons write these flags on the UI thread, and the event handlers read them
        /// on whatever thread raises the event. _pausedMessages gates the two sentence handlers.
        /// </summary>
        bool _pausedMessages = false;
        /// <summary>
        /// Gates the packet, port-receive, port-send and transfer-status handlers, which all feed
        /// the data list.
        /// </summary>
        bool _pausedData = false;

        private System.ComponentModel.IContainer components = null;
        private Infragistics.Win.Misc.UltraButton Button_Close;
        private System.Windows.Forms.Label Label_AGMManagerInfo;
        private System.Windows.Forms.ContextMenuStrip Menu_Context;
        private System.Windows.Forms.ToolStripMenuItem saveToFileToolStripMenuItem;
        private System.Windows.Forms.SaveFileDialog FileDialog_Save;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem clearToolStripMenuItem;
        private Infragistics.Win.Misc.UltraButton Button_Test;
        private System.Windows.Forms.Panel Panel_Messages;
        private System.Windows.Forms.Label label1;
        private Infragistics.Win.Misc.UltraButton Button_PauseMessages;
        private System.Windows.Forms.ListBox ListBox_Messages;
        private System.Windows.Forms.Panel Panel_DataPackets;
        private Infragistics.Win.Misc.UltraButton Button_PauseData;
        private System.Windows.Forms.Label Label_DataPackets;
        private System.Windows.Forms.ListBox ListBox_DataPackets;
        private System.Windows.Forms.TextBox TextBox_TestCommand;
        private Infragistics.Win.Misc.UltraButton ultraButton1;
        private Infragistics.Win.Misc.UltraButton ultraButton2;
        private Infragistics.Win.Misc.UltraButton ultraButton3;
        private Infragistics.Win.Misc.UltraButton ultraButton4;
        private Infragistics.Win.Misc.UltraButton ultraButton5;
        private Infragistics.Win.Misc.UltraButton Button_AddChecksum;

        /// <summary>
        /// There is no getter, so other code cannot read the manager back from the form.
        /// </summary>
        public AGMManager AGMManager
        {
            // Unhooks the previous manager before storing the new one, so a replaced manager stops
            // feeding this form. Assigning the same manager again detaches and reattaches, which
            // leaves one handler per event rather than two. Null is allowed and clears the label.
            set
            {
                // Detaching uses the old field value, so this must come before the assignment.
                // Reversing the two lines would leave the previous manager's handlers attached.
                _AttachEvents(_agmManager, false);
                _agmManager = value;
                _AttachEvents(_agmManager, true);

                // The selected count is read once here. The label does not follow later selection
                // changes unless this public method is called again.
                UpdateSelectedAGMCount();
            }
        }


        /// <summary>
        /// For example, a ToString of "Lib.Comm.AGMManager" with 3 selected AGMs gives the label
        /// "AGMManager - 3 AGMs connected".
        /// </summary>
        public void UpdateSelectedAGMCount()
        {
            if (_agmManager != null)
            {
                string name = _agmManager.ToString();
                // Keeps the text after the last '.', so a ToString of "A.B.Manager" shows as
                // "Manager".
                if (name.Contains("."))
                {
                    name = name.Substring(name.LastIndexOf('.') + 1);
                }

                Label_AGMManagerInfo.Text = string.Format("{0} - {1} AGMs connected", name, _agmManager.SelectedAGMs.Count);

            }
            else
            {
                Label_AGMManagerInfo.Text = "No AGM Manager is present.";
            }
        }

        /// <summary>
        /// Removal works with freshly created delegates because delegate equality compares target
        /// and method. Removing a handler that was never added does nothing.
        /// </summary>
        protected void _AttachEvents(AGMManager agmMgr, bool attach)
        {
            // Both the setter and the closing handler can pass null once the field has been
            // cleared, so a null manager simply has nothing to subscribe or unsubscribe.
            if (agmMgr == null)
            {
                return;
            }

            if (attach)
            {
                // The three data events share FilePacketReceivedHandler, which takes the AGM, a
                // buffer and a length. Swapping which method goes to which of them would mislabel
                // lines without any compile error.
                agmMgr.NMEASentenceReceived += new NMEASentenceReceivedHandler(_agmManager_NMEASentenceReceived);
                agmMgr.NMEASentenceSent += new NMEACommandSentHandler(_agmManager_NMEASentenceSent);
                agmMgr.FileTransferStatusReceived += new FileTransferStatusReceivedHandler(_agmManager_FileTransferStatusReceived);
                agmMgr.AGMFilePacketReceived += new FilePacketReceivedHandler(_agmManager_AGMFilePacketReceived);
                agmMgr.AGMDataReceivedOnPort += new FilePacketReceivedHandler(agmMgr_AGMDataReceivedOnPort);
                agmMgr.AGMDataSentOnPort += new FilePacketReceivedHandler(agmMgr_AGMDataSentOnPort);
            }
            else
            {
                // This list must mirror the attach list exactly. An event added above without a
                // matching removal here keeps the manager calling into the form after it closes.
                agmMgr.NMEASentenceReceived -= new NMEASentenceReceivedHandler(_agmManager_NMEASentenceReceived);
                agmMgr.NMEASentenceSent -= new NMEACommandSentHandler(_agmManager_NMEASentenceSent);
                agmMgr.FileTransferStatusReceived -= new FileTransferStatusReceivedHandler(_agmManager_FileTransferStatusReceived);
                agmMgr.AGMFilePacketReceived -= new FilePacketReceivedHandler(_agmManager_AGMFilePacketReceived);
                agmMgr.AGMDataReceivedOnPort -= new FilePacketReceivedHandler(agmMgr_AGMDataReceivedOnPort);
                agmMgr.AGMDataSentOnPort -= new FilePacketReceivedHandler(agmMgr_AGMDataSentOnPort);
            }
        }


        /// <summary>
        /// The manager may be null. In that case no events are hooked, and the label reports that
        /// no manager is present.
        /// </summary>
        public MessageMonitoringForm(AGMManager agmManager)
        {
            // InitializeComponent must run first because the AGMManager setter writes to
            // Label_AGMManagerInfo.
            InitializeComponent();
            // The theme is applied after the controls exist, so the utility methods can reach the
            // child controls of this form.
            _Initialize();

            //  Set the AGMManager object
            AGMManager = agmManager;

            // Both list boxes use OwnerDrawFixed, so their items are drawn only by this shared
            // renderer's DrawItem handler.
            ListBoxRenderer renderer = new ListBoxRenderer();


            // One renderer instance serves both lists, so any state it keeps is shared between
            // them.
            ListBox_Messages.DrawItem += new DrawItemEventHandler(renderer.ListBox_Custom_DrawItem);
            ListBox_DataPackets.DrawItem += new DrawItemEventHandler(renderer.ListBox_Custom_DrawItem);

        }


        protected void _Initialize()
        {
            // setup the theme for the controls

            Utility.SetupThemeForInfragisticsControls(this);

            Utility.SetupThemeForWinformsControls(this);

        }

        /// <summary>
        /// Items.Add returns the position of the new item. The designer leaves Sorted at its
        /// default of false, so that position is the last row.
        /// </summary>
        public void AddStringToMessageListBox(AGMInfo agm, string s)
        {
            // Selecting the new item scrolls the list to show the latest line. This must run on
            // the UI thread.
            int index = ListBox_Messages.Items.Add(_FormatAGMMessage(agm, s));
            ListBox_Messages.SelectedIndex = index;
        }

        public void AddStringToDataListBox(AGMInfo agm, string s)
        {
            int index = ListBox_DataPackets.Items.Add(_FormatAGMMessage(agm, s));
            ListBox_DataPackets.SelectedIndex = index;
        }

        /// <summary>
        /// This runs before the handle is destroyed, so later events are no longer routed into
        /// Invoke on a closing window.
        /// </summary>
        private void MessageMonitoringForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unhooking on close stops events from reaching a form whose handle is going away. The
            // setter detaches again, which has no effect the second time.
            _AttachEvents(_agmManager, false);
            AGMManager = null;
        }


        /// <summary>
        /// A null agm is labelled "[No AGM]". For example, agm "Unit1" and text "Rcv: X" give
        /// "Unit1: Rcv: X".
        /// </summary>
        protected string _FormatAGMMessage(AGMInfo agm, string text)
        {
            // The AGM name is taken as it is. An AGM with an empty name gives a line starting with
            // ": ".
            string agmText = "";
            if (agm == null)
            {
                agmText = "[No AGM]: ";
            }
            else
            {
                agmText = agm.AGMName + ": ";
            }

            agmText += text;
            return agmText;
        }

        /// <summary>
        /// Produces lines such as "Unit1: Rcv: &lt;sentence&gt;" in the messages list.
        /// </summary>
        private void _agmManager_NMEASentenceReceived(AGMInfo agm, string nmeaSentence)
        {
            // The pause flag is checked on the raising thread, so paused traffic is never
            // marshalled to the UI at all.
            if (_pausedMessages)
                return;

            // Device events can be raised off the UI thread, so the list box is updated through
            // Invoke. Invoke blocks the raising thread until the item is added. Anything Invoke
            // throws, such as when the window handle no longer exists, is dropped so the sender of
            // the event is not affected.
            try
            {
                // Each raising thread waits for its own append, so lines from one thread appear in
                // the order their events fired.
                this.Invoke(new AGMStringInvoke(AddStringToMessageListBox),
                    new object[] { agm, "Rcv: " + nmeaSentence });
            }
            catch
            {
            }
        }

        private void _agmManager_NMEASentenceSent(AGMInfo agm, string nmeaSentence)
        {
            if (_pausedMessages)
                return;

            try
            {
                this.Invoke(new AGMStringInvoke(AddStringToMessageListBox),
                    new object[] { agm, "Send: " + nmeaSentence });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Produces lines of the form "Unit1: Packet Received, &lt;dump&gt;" in the data list.
        /// </summary>
        private void _agmManager_AGMFilePacketReceived(AGMInfo agm, byte[] buffer, int len)
        {
            if (_pausedData)
                return;

            // The try block also covers _PacketToString, so a failure while formatting a packet
            // drops that line silently as well.
            try
            {
                // The packet is turned into text before Invoke, so only the string crosses to the
                // UI thread.
                string str = agm._PacketToString(buffer, len, MAX_PACKET_TO_DUMP, true);
                this.Invoke(new AGMStringInvoke(AddStringToDataListBox),
                    new object[] { agm, "Packet Received, " + str });
            }
            catch
            {
            }
        }

        private void agmMgr_AGMDataReceivedOnPort(AGMInfo agm, byte[] buffer, int len)
        {
            if (_pausedData)
                return;

            try
            {
                // The resulting line reads "Unit1: data: Rcv: <dump>". The "Send:" variant below
                // differs only in that word.
                string str = "Rcv: " + agm._PacketToString(buffer, len, MAX_PACKET_TO_DUMP, true);
                this.Invoke(new AGMStringInvoke(AddStringToDataListBox),
                    new object[] { agm, "data: " + str });
            }
            catch
            {
            }
        }

        private void agmMgr_AGMDataSentOnPort(AGMInfo agm, byte[] buffer, int len)
        {
            if (_pausedData)
                return;

            try
            {
                string str = "Send: " + agm._PacketToString(buffer, len, MAX_PACKET_TO_DUMP, true);
                this.Invoke(new AGMStringInvoke(AddStringToDataListBox),
                    new object[] { agm, "data: " + str });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Status text is shown unchanged apart from the AGM prefix, and it is gated by the data
        /// pause flag, not the messages flag.
        /// </summary>
        private void _agmManager_FileTransferStatusReceived(AGMInfo agm, string status)
        {
            if (_pausedData)
                return;

            try
            {
                this.Invoke(new AGMStringInvoke(AddStringToDataListBox),
                    new object[] { agm, status });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Close also covers the case where the form is shown modelessly, because there the
        /// button's DialogResult alone would not close it.
        /// </summary>
        private void Button_Close_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void Button_Pause_Click(object sender, EventArgs e)
        {
            // While paused, incoming lines are dropped rather than queued. Resuming shows only
            // traffic that arrives after the click.
            _pausedMessages = !_pausedMessages;
            // ">" means the list is paused and the next click resumes it. A "<Paused>" marker is
            // added only when pausing, so saved logs show where lines were skipped.
            Button_PauseMessages.Text = (_pausedMessages) ? ">" : "| |";

            if (_pausedMessages)
            {
                int index = ListBox_Messages.Items.Add("<Paused>");
                ListBox_Messages.SelectedIndex = index;
            }
        }

        private void Button_PauseData_Click(object sender, EventArgs e)
        {
            _pausedData = !_pausedData;
            // Shows the same toggle labels as the messages pause button, but only for the data
            // list.
            Button_PauseData.Text = (_pausedData) ? ">" : "| |";

            if (_pausedData)
            {
                int index = ListBox_DataPackets.Items.Add("<Paused>");
                ListBox_DataPackets.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Answering Yes to the overwrite question falls through to the delete and the write.
        /// Cancelling the first dialog writes nothing.
        /// </summary>
        private void saveToFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // OverwritePrompt is off in the designer, so the overwrite question is asked here
            // instead.
            if (System.Windows.Forms.DialogResult.OK == FileDialog_Save.ShowDialog())
            {
                StreamWriter writer;

                if (File.Exists(FileDialog_Save.FileName))
                {
                    MessageForm mf = new MessageForm();
                    string text = string.Format("The file you selected ({0}) already exists. Would you like to overwrite it?", Path.GetFileName(FileDialog_Save.FileName));
                    System.Windows.Forms.DialogResult result = mf.ShowYesNo(this, "File Exists", text, MessageForm.MessageFormType.Warning);
                    mf.Dispose();
                    if (System.Windows.Forms.DialogResult.No == result)
                    {
                        // Answering No reopens the save dialog recursively. Cancelling that dialog
                        // ends the chain without writing.
                        saveToFileToolStripMenuItem_Click(sender, e);
                        return;
                    }

                    File.Delete(FileDialog_Save.FileName);
                }

                // The file holds a "Messages" section, two blank lines, then a "Data Packets"
                // section, each list written one item per line.
                writer = new StreamWriter(FileDialog_Save.FileName);
                writer.WriteLine("Messages");
                writer.WriteLine("=====================================");
                foreach (object obj in ListBox_Messages.Items)
                {
                    // The items are plain strings built by _FormatAGMMessage, the "<Paused>"
                    // markers or the failure lines, so ToString returns exactly the displayed
                    // text.
                    writer.WriteLine(obj.ToString());
                }

                writer.WriteLine();
                writer.WriteLine();
                writer.WriteLine("Data Packets");
                writer.WriteLine("=====================================");
                foreach (object obj in ListBox_DataPackets.Items)
                {
                    writer.WriteLine(obj.ToString());
                }


                // Close flushes the buffered lines to the file and releases it.
                writer.Close();
            }
        }

        /// <summary>
        /// One context menu serves both lists, so Clear always empties both of them.
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Text messages
            ListBox_Messages.Items.Clear();
            // Refresh repaints the owner-drawn list at once rather than waiting for the next paint
            // message.
            ListBox_Messages.Refresh();

            // Packets
            ListBox_DataPackets.Items.Clear();
            ListBox_DataPackets.Refresh();
        }

        /// <summary>
        /// With an empty text box, two fixed commands are sent to each selected AGM. Otherwise the
        /// typed text is sent exactly as entered, so use Checksum first if the device needs one.
        /// Failure lines are added directly because this already runs on the UI thread. They ignore
        /// the pause state and do not move the selection.
        /// </summary>
        private void Button_Test_Click(object sender, EventArgs e)
        {
            // Each selected AGM is handled on its own, so a failed send to one AGM is logged and
            // the loop goes on to the next.
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // The text box is checked on every pass, so all AGMs in one click get the same
                // kind of command.
                if (TextBox_TestCommand.Text.Length == 0)
                {
                    NMEAToolkit.Commands.GetPassTimes cmd = new NMEAToolkit.Commands.GetPassTimes();
                    // A false return from SendCommand counts as failure. Any success output relies
                    // on the NMEASentenceSent event reaching the messages list.
                    if (!_agmManager.SendCommand(agm, cmd.Sentence , false))
                    {
                        ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send GetPassTimes");
                    }

                    // The second query is sent even if the first one failed for the same AGM.
                    NMEAToolkit.Commands.GetParam cmd2 = new NMEAToolkit.Commands.GetParam(PARAMETERS.AGMNAME);
                    if (!_agmManager.SendCommand(agm, cmd2.Sentence, false))
                    {
                        ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send GetParam - AGMNAME");
                    }
                }
                else
                {
                    // The text is sent exactly as typed. Running Checksum first turns "AB" into
                    // "$AB*03" before it is sent.
                    if (!_agmManager.SendCommand(agm, TextBox_TestCommand.Text , false))
                    {
                        ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + TextBox_TestCommand.Text);
                    }
                }
            }
        }

        private void MessageMonitoringForm_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This button and ultraButton2 to ultraButton5 are hidden in the designer, so these
        /// handlers run only if the buttons are made visible.
        /// </summary>
        private void ultraButton1_Click(object sender, EventArgs e)
        {
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // A new command is built for each AGM. The failure line shows the full sentence,
                // not just the parameter value.
                SetParam btAddr = new SetParam(PARAMETERS.HFPADDRESS, "02:00:00:00:00:01");
                if (!_agmManager.SendCommand(agm, btAddr.Sentence, false))
                {
                    ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + btAddr.Sentence );
                }
            }
        }

        private void ultraButton4_Click(object sender, EventArgs e)
        {
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // The same as ultraButton1_Click apart from the address string passed to SetParam.
                SetParam btAddr = new SetParam(PARAMETERS.HFPADDRESS, "00:11:22:33:44:55");
                if (!_agmManager.SendCommand(agm, btAddr.Sentence, false))
                {
                    ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + btAddr.Sentence );
                }
            }
        }

        private void ultraButton2_Click(object sender, EventArgs e)
        {
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // The failure line includes the whole sentence, which contains the value passed
                // here.
                SetParam btPin = new SetParam(PARAMETERS.HFPPASSKEY, "0000");
                if (!_agmManager.SendCommand(agm, btPin.Sentence, false))
                {
                    ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + btPin.Sentence );
                }
            }
        }

        private void ultraButton3_Click(object sender, EventArgs e)
        {
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // HFPCONNECT is built with no arguments, so every selected AGM receives the same
                // sentence.
                HFPCONNECT cmd = new HFPCONNECT();
                if (!_agmManager.SendCommand(agm, cmd.Sentence, false))
                {
                    ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + cmd.Sentence );
                }
            }
        }

        private void ultraButton5_Click(object sender, EventArgs e)
        {
            foreach (AGMInfo agm in _agmManager.SelectedAGMs)
            {
                // The same as ultraButton1_Click apart from the address string.
                SetParam btAddr = new SetParam(PARAMETERS.HFPADDRESS, "02:00:00:00:00:02");
                if (!_agmManager.SendCommand(agm, btAddr.Sentence, false))
                {
                    ListBox_Messages.Items.Add(agm.AGMName + ": FAILED to send " + btAddr.Sentence );
                }
            }
        }

        /// <summary>
        /// Rewrites the text box as "$body*hh", where hh is the XOR of every ASCII byte of the
        /// body, shown as two lowercase hex digits. For example, "$AB*" or "AB" gives 0x41 ^ 0x42 =
        /// 0x03, so the result is "$AB*03". Empty text gives "$*00".
        /// </summary>
        private void Button_AddChecksum_Click(object sender, EventArgs e)
        {
            // remove $ and *
            string str = TextBox_TestCommand.Text;
            // Only one leading '$' and one trailing '*' are stripped, so they do not enter the
            // XOR.
            if (str.StartsWith("$"))
            {
                // Only one '$' is removed. For "$$AB**" the body becomes "$AB*", and its '$'
                // (0x24) and '*' (0x2A) enter the XOR: 0x24^0x41^0x42^0x2A = 0x0D, giving
                // "$$AB**0d".
                str = str.Substring(1);
            }

            if (str.EndsWith("*"))
            {
                // Text that already ends in a checksum is not recognised. "$AB*03" becomes the
                // body "AB*03", whose XOR is 0x2A, so the result is "$AB*03*2a".
                str = str.Substring(0, str.Length - 1);
            }

            ASCIIEncoding encoder = new ASCIIEncoding();
            // ASCIIEncoding turns each non-ASCII character into '?' (0x3F), so such characters add
            // 0x3F to the checksum instead of their real code.
            byte[] bytes = encoder.GetBytes(str);

            byte chk = 0;
            foreach (byte b in bytes)
            {
                // The XOR is done in int and cast back to byte by the compound assignment, so chk
                // always stays in the range 0 to 255.
                chk ^= b;
            }

            // The {0:x2} format always gives exactly two lowercase digits, padding with a zero, as
            // in 0x03 giving "03".
            TextBox_TestCommand.Text = '$' + str + '*' + string.Format("{0:x2}", chk);

        }

        protected override void Dispose(bool disposing)
        {
            // The components container owns the context menu, so disposing it also disposes
            // Menu_Context along with the form.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The controls are created first, then configured, then added to their panels and the
        /// form. Layout is suspended throughout and resumed at the end, so anchors are computed
        /// once from the final sizes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageMonitoringForm));
            this.Menu_Context = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveToFileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.Button_Close = new Infragistics.Win.Misc.UltraButton();
            this.Label_AGMManagerInfo = new System.Windows.Forms.Label();
            this.FileDialog_Save = new System.Windows.Forms.SaveFileDialog();
            this.Button_Test = new Infragistics.Win.Misc.UltraButton();
            this.Panel_Messages = new System.Windows.Forms.Panel();
            this.ultraButton5 = new Infragistics.Win.Misc.UltraButton();
            this.ultraButton4 = new Infragistics.Win.Misc.UltraButton();
            this.label1 = new System.Windows.Forms.Label();
            this.Button_PauseMessages = new Infragistics.Win.Misc.UltraButton();
            this.ListBox_Messages = new System.Windows.Forms.ListBox();
            this.Panel_DataPackets = new System.Windows.Forms.Panel();
            this.Button_PauseData = new Infragistics.Win.Misc.UltraButton();
            this.Label_DataPackets = new System.Windows.Forms.Label();
            this.ListBox_DataPackets = new System.Windows.Forms.ListBox();
            this.TextBox_TestCommand = new System.Windows.Forms.TextBox();
            this.ultraButton1 = new Infragistics.Win.Misc.UltraButton();
            this.ultraButton2 = new Infragistics.Win.Misc.UltraButton();
            this.ultraButton3 = new Infragistics.Win.Misc.UltraButton();
            this.Button_AddChecksum = new Infragistics.Win.Misc.UltraButton();
            this.Menu_Context.SuspendLayout();
            this.Panel_Messages.SuspendLayout();
            this.Panel_DataPackets.SuspendLayout();
            this.SuspendLayout();
            // 
            // Menu_Context
            // 
            this.Menu_Context.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToFileToolStripMenuItem,
            this.toolStripMenuItem1,
            this.clearToolStripMenuItem});
            this.Menu_Context.Name = "Menu_Context";
            this.Menu_Context.Size = new System.Drawing.Size(146, 54);
            // 
            // saveToFileToolStripMenuItem
            // 
            this.saveToFileToolStripMenuItem.Name = "saveToFileToolStripMenuItem";
            this.saveToFileToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.saveToFileToolStripMenuItem.Text = "Save To File...";
            this.saveToFileToolStripMenuItem.Click += new System.EventHandler(this.saveToFileToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(142, 6);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(145, 22);
            this.clearToolStripMenuItem.Text = "Clear";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // Button_Close
            // 
            this.Button_Close.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_Close.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_Close.Location = new System.Drawing.Point(421, 399);
            this.Button_Close.Name = "Button_Close";
            this.Button_Close.Size = new System.Drawing.Size(75, 23);
            this.Button_Close.TabIndex = 1;
            this.Button_Close.Text = "&Close";
            this.Button_Close.Click += new System.EventHandler(this.Button_Close_Click);
            // 
            // Label_AGMManagerInfo
            // 
            this.Label_AGMManagerInfo.AutoSize = true;
            this.Label_AGMManagerInfo.Location = new System.Drawing.Point(12, 9);
            this.Label_AGMManagerInfo.Name = "Label_AGMManagerInfo";
            this.Label_AGMManagerInfo.Size = new System.Drawing.Size(128, 13);
            this.Label_AGMManagerInfo.TabIndex = 2;
            this.Label_AGMManagerInfo.Text = "AGMManager Information";
            // 
            // FileDialog_Save
            // 
            this.FileDialog_Save.CreatePrompt = true;
            this.FileDialog_Save.DefaultExt = "txt";
            this.FileDialog_Save.FileName = "AGMMessages.txt";
            this.FileDialog_Save.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
            this.FileDialog_Save.OverwritePrompt = false;
            this.FileDialog_Save.Title = "Save Messages";
            // 
            // Button_Test
            // 
            this.Button_Test.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Button_Test.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_Test.Location = new System.Drawing.Point(83, 399);
            this.Button_Test.Name = "Button_Test";
            this.Button_Test.Size = new System.Drawing.Size(75, 23);
            this.Button_Test.TabIndex = 4;
            this.Button_Test.Text = "Send Test";
            this.Button_Test.Click += new System.EventHandler(this.Button_Test_Click);
            // 
            // Panel_Messages
            // 
            this.Panel_Messages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_Messages.Controls.Add(this.ultraButton5);
            this.Panel_Messages.Controls.Add(this.ultraButton4);
            this.Panel_Messages.Controls.Add(this.label1);
            this.Panel_Messages.Controls.Add(this.Button_PauseMessages);
            this.Panel_Messages.Controls.Add(this.ListBox_Messages);
            this.Panel_Messages.Location = new System.Drawing.Point(2, 25);
            this.Panel_Messages.Name = "Panel_Messages";
            this.Panel_Messages.Size = new System.Drawing.Size(504, 173);
            this.Panel_Messages.TabIndex = 9;
            // 
            // ultraButton5
            // 
            this.ultraButton5.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraButton5.Location = new System.Drawing.Point(162, 42);
            this.ultraButton5.Name = "ultraButton5";
            this.ultraButton5.Size = new System.Drawing.Size(113, 23);
            this.ultraButton5.TabIndex = 16;
            this.ultraButton5.Text = "Send BT Address";
            this.ultraButton5.Visible = false;
            this.ultraButton5.Click += new System.EventHandler(this.ultraButton5_Click);
            // 
            // ultraButton4
            // 
            this.ultraButton4.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraButton4.Location = new System.Drawing.Point(162, 13);
            this.ultraButton4.Name = "ultraButton4";
            this.ultraButton4.Size = new System.Drawing.Size(113, 23);
            this.ultraButton4.TabIndex = 15;
            this.ultraButton4.Text = "Send Bad Address";
            this.ultraButton4.Visible = false;
            this.ultraButton4.Click += new System.EventHandler(this.ultraButton4_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 13);
            this.label1.TabIndex = 9;
            this.label1.Text = "Messages:";
            // 
            // Button_PauseMessages
            // 
            this.Button_PauseMessages.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_PauseMessages.Location = new System.Drawing.Point(467, 140);
            this.Button_PauseMessages.Name = "Button_PauseMessages";
            this.Button_PauseMessages.Size = new System.Drawing.Size(27, 23);
            this.Button_PauseMessages.TabIndex = 8;
            this.Button_PauseMessages.Text = "| |";
            this.Button_PauseMessages.Click += new System.EventHandler(this.Button_Pause_Click);
            // 
            // ListBox_Messages
            // 
            this.ListBox_Messages.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_Messages.ContextMenuStrip = this.Menu_Context;
            this.ListBox_Messages.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ListBox_Messages.FormattingEnabled = true;
            this.ListBox_Messages.Location = new System.Drawing.Point(10, 26);
            this.ListBox_Messages.Name = "ListBox_Messages";
            this.ListBox_Messages.Size = new System.Drawing.Size(484, 108);
            this.ListBox_Messages.TabIndex = 7;
            // 
            // Panel_DataPackets
            // 
            this.Panel_DataPackets.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.Panel_DataPackets.Controls.Add(this.Button_PauseData);
            this.Panel_DataPackets.Controls.Add(this.Label_DataPackets);
            this.Panel_DataPackets.Controls.Add(this.ListBox_DataPackets);
            this.Panel_DataPackets.Location = new System.Drawing.Point(2, 204);
            this.Panel_DataPackets.Name = "Panel_DataPackets";
            this.Panel_DataPackets.Size = new System.Drawing.Size(504, 187);
            this.Panel_DataPackets.TabIndex = 10;
            // 
            // Button_PauseData
            // 
            this.Button_PauseData.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.Button_PauseData.Location = new System.Drawing.Point(467, 160);
            this.Button_PauseData.Name = "Button_PauseData";
            this.Button_PauseData.Size = new System.Drawing.Size(27, 23);
            this.Button_PauseData.TabIndex = 11;
            this.Button_PauseData.Text = "| |";
            this.Button_PauseData.Click += new System.EventHandler(this.Button_PauseData_Click);
            // 
            // Label_DataPackets
            // 
            this.Label_DataPackets.AutoSize = true;
            this.Label_DataPackets.Location = new System.Drawing.Point(10, 4);
            this.Label_DataPackets.Name = "Label_DataPackets";
            this.Label_DataPackets.Size = new System.Drawing.Size(75, 13);
            this.Label_DataPackets.TabIndex = 10;
            this.Label_DataPackets.Text = "Data Packets:";
            // 
            // ListBox_DataPackets
            // 
            this.ListBox_DataPackets.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.ListBox_DataPackets.ContextMenuStrip = this.Menu_Context;
            this.ListBox_DataPackets.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.ListBox_DataPackets.FormattingEnabled = true;
            this.ListBox_DataPackets.Location = new System.Drawing.Point(10, 22);
            this.ListBox_DataPackets.Name = "ListBox_DataPackets";
            this.ListBox_DataPackets.Size = new System.Drawing.Size(484, 134);
            this.ListBox_DataPackets.TabIndex = 9;
            // 
            // TextBox_TestCommand
            // 
            this.TextBox_TestCommand.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.TextBox_TestCommand.Location = new System.Drawing.Point(164, 401);
            this.TextBox_TestCommand.Name = "TextBox_TestCommand";
            this.TextBox_TestCommand.Size = new System.Drawing.Size(251, 20);
            this.TextBox_TestCommand.TabIndex = 11;
            // 
            // ultraButton1
            // 
            this.ultraButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraButton1.Location = new System.Drawing.Point(164, 9);
            this.ultraButton1.Name = "ultraButton1";
            this.ultraButton1.Size = new System.Drawing.Size(113, 23);
            this.ultraButton1.TabIndex = 12;
            this.ultraButton1.Text = "Send BT Address";
            this.ultraButton1.Visible = false;
            this.ultraButton1.Click += new System.EventHandler(this.ultraButton1_Click);
            // 
            // ultraButton2
            // 
            this.ultraButton2.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraButton2.Location = new System.Drawing.Point(283, 9);
            this.ultraButton2.Name = "ultraButton2";
            this.ultraButton2.Size = new System.Drawing.Size(86, 23);
            this.ultraButton2.TabIndex = 13;
            this.ultraButton2.Text = "Send BT PIN";
            this.ultraButton2.Visible = false;
            this.ultraButton2.Click += new System.EventHandler(this.ultraButton2_Click);
            // 
            // ultraButton3
            // 
            this.ultraButton3.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.ultraButton3.Location = new System.Drawing.Point(375, 9);
            this.ultraButton3.Name = "ultraButton3";
            this.ultraButton3.Size = new System.Drawing.Size(86, 23);
            this.ultraButton3.TabIndex = 14;
            this.ultraButton3.Text = "BT Connect";
            this.ultraButton3.Visible = false;
            this.ultraButton3.Click += new System.EventHandler(this.ultraButton3_Click);
            // 
            // Button_AddChecksum
            // 
            this.Button_AddChecksum.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.Button_AddChecksum.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Button_AddChecksum.Location = new System.Drawing.Point(2, 399);
            this.Button_AddChecksum.Name = "Button_AddChecksum";
            this.Button_AddChecksum.Size = new System.Drawing.Size(75, 23);
            this.Button_AddChecksum.TabIndex = 15;
            this.Button_AddChecksum.Text = "Checksum";
            this.Button_AddChecksum.Click += new System.EventHandler(this.Button_AddChecksum_Click);
            // 
            // MessageMonitoringForm
            // 
            this.AcceptButton = this.Button_Close;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(508, 434);
            this.Controls.Add(this.Button_AddChecksum);
            this.Controls.Add(this.ultraButton3);
            this.Controls.Add(this.ultraButton2);
            this.Controls.Add(this.ultraButton1);
            this.Controls.Add(this.TextBox_TestCommand);
            this.Controls.Add(this.Panel_DataPackets);
            this.Controls.Add(this.Panel_Messages);
            this.Controls.Add(this.Label_AGMManagerInfo);
            this.Controls.Add(this.Button_Close);
            this.Controls.Add(this.Button_Test);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(350, 200);
            this.Name = "MessageMonitoringForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "AGM Message Monitoring";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MessageMonitoringForm_FormClosing);
            this.Resize += new System.EventHandler(this.MessageMonitoringForm_Resize);
            this.Menu_Context.ResumeLayout(false);
            this.Panel_Messages.ResumeLayout(false);
            this.Panel_Messages.PerformLayout();
            this.Panel_DataPackets.ResumeLayout(false);
            this.Panel_DataPackets.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
