/*
 * Flashes new firmware onto a device reached through a USB serial dongle. The user picks a COM
 * port and presses the button, which opens the port at 115200 baud, sends a four-byte frame and
 * starts a five-second WinForms timer. Each tick reads whatever bytes have arrived and looks for a
 * five-byte reply frame. When it finds one, the tick closes the port and runs avrdude on that same
 * port to write a firmware file to an atmega328p, reporting success when avrdude's error output
 * contains "100%". The port, the tick counter and the captured output are shared between the
 * button handler and the tick handler.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.IO.Ports;
namespace Uppgrade_Tool
{
    public partial class VelsavoUppgrader : Form
    {
        private static System.Timers.Timer myTimer;
      
        
        /// <summary>
        /// Created by Connect and closed by Disconnect; the tick handler reads from it, so it must
        /// be open before the timer runs.
        /// </summary>
        SerialPort _port;

        /// <summary>
        /// Number of ticks since the last connect; button1_Click resets it so each attempt gets its
        /// own timeout.
        /// </summary>
        int TimeoutTicks;
        string standardOutputString;
        string errorOutputString;
        
        public VelsavoUppgrader()
        {
            InitializeComponent();
            
            // The designer enables the timer, but the tick handler reads _port, which does not
            // exist until Connect runs.
            myTimer2.Enabled = false;

            lblLicense.Text = "The tools uses avrdude The webpage is: https://savannah.nongnu.org/projects/avrdude GNU GENERAL PUBLIC LICENSE Version 2, June 1991" + "there is no warranty for this free software." +
                "The complete license can be found https://www.gnu.org/licenses/old-licenses/gpl-2.0.txt or in the textfile lisense.txt";
          
        }

        private void comboComPorts_SelectedIndexChanged(object sender, EventArgs e)
        {
          
        }

        /// <summary>
        /// Settings are 115200 baud, 8 data bits, one stop bit, no parity and no handshake. Open
        /// throws if the port is missing or in use, and button1_Click catches that.
        /// </summary>
        private void Connect(string portName)
        {
            _port = new SerialPort(portName);
            if (!_port.IsOpen)
            {
                _port.BaudRate = 115200;
                _port.DataBits = 8;
                _port.StopBits = StopBits.One;
                _port.Parity = Parity.None;
                _port.Handshake = Handshake.None;
                _port.Open();
            }
        }

        private void Disconnect()
        {
            if (_port != null && _port.IsOpen)
            {
                _port.Close();
            }
        }



        /// <summary>
        /// The list is rebuilt on every click, so a dongle plugged in after the form opened still
        /// shows up. DropDownList stops the user typing a port name by hand.
        /// </summary>
        private void comboComPorts_MouseDown(object sender, MouseEventArgs e)
        {
            comboComPorts.Items.Clear();
            foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
            {
                comboComPorts.Items.Add(port);
               
            }
            comboComPorts.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            
            // The button's caption records whether an attempt is running, so the same button
            // starts and stops it.
            if (button1.Text == "Connect")
            {
                button1.Text = "DISCONNECT"; 
                TimeoutTicks = 0;
                try {Disconnect();} catch { }


                try
                {
                    
            
                    // A null SelectedItem throws here, and the catch shows the same message as a
                    // port that fails to open.
                    Connect(comboComPorts.SelectedItem.ToString());
                    Byte[] buffer = new Byte[] { 0x7e, 0xF1, 0x02, 0x7e };
                    _port.Write(buffer, 0, buffer.Length);
                    myTimer2.Interval = 5000;
                    myTimer2.Enabled = true;
                    lblStatus.Text = "UPGRADE STARTING";
                    lblConsoleInfo.Text = "";

                }
                catch
                {

                    MessageBox.Show("Select a valid COM port");
                }

                
            }
            else
            {
                myTimer2.Enabled = false;
                Disconnect();
                button1.Text = "Connect";
            }
            
        }

        private void myTimer2_Tick(object sender, EventArgs e)
        {
            TimeoutTicks++;
            // With a 5000 ms interval, ticks one and two read data; from the third tick, about 15
            // seconds after connecting, the failure text is shown.
            if (TimeoutTicks > 2)
            {
                lblStatus.Text = "UPGRADE FAILED check the com port and the cable connection. The correct comport can be seen using the velsavo configurator";
            }
            else
            {
                int dataLength = _port.BytesToRead;
                byte[] dataReceived = new byte[dataLength];

                _port.Read(dataReceived, 0, dataLength);

                for (int i = 0; i < dataLength; i++)
                {

                    // A match needs six bytes from i, although only five are compared. With
                    // exactly six bytes received, only i = 0 is checked, and i = 1 to 5 set the
                    // waiting text.
                    if (i + 5 < dataLength)
                    {
                        if (dataReceived[i] == 0x7e && dataReceived[i + 1] == 0xF2 && dataReceived[i + 2] == 0x03 && dataReceived[i + 3] == 0x01 && dataReceived[i + 4] == 0x03)
                        {
                            // The port is closed first so that avrdude can open the same COM port
                            // itself.
                            Disconnect();
                            Process avrdudeProcess;

                            lblStatus.Text = "UPGRADE RUNNING";

                            avrdudeProcess = new Process();


                            avrdudeProcess.StartInfo.FileName = "avrdude";
                            avrdudeProcess.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
                            // Quotes are stripped from the port name before it is wrapped in
                            // quotes, so it reaches avrdude as one argument.
                            avrdudeProcess.StartInfo.Arguments = "-VV -F -b 115200 -c stk500v1 -p atmega328p -P \"" + comboComPorts.SelectedItem.ToString().Replace("\"", "") + "\" -U flash:w:WirelessConfiguration.fw_uppgrade.encrypted.bin";

                            avrdudeProcess.StartInfo.UseShellExecute = false;
                            avrdudeProcess.StartInfo.RedirectStandardOutput = true;
                            avrdudeProcess.StartInfo.RedirectStandardError = true;
                            avrdudeProcess.StartInfo.CreateNoWindow = true;

                            try
                            {
                                avrdudeProcess.Start();

                                // Standard error is read asynchronously while standard output is
                                // read to the end. Reading both at once keeps avrdude from
                                // stalling on a full pipe. This runs on the UI thread, so the form
                                // is blocked until avrdude exits.
                                System.Threading.Tasks.Task<string> errorOutput = avrdudeProcess.StandardError.ReadToEndAsync();

                                standardOutputString = avrdudeProcess.StandardOutput.ReadToEnd();


                                errorOutputString = errorOutput.Result;



                                avrdudeProcess.WaitForExit();
                            }
                            catch (System.ComponentModel.Win32Exception ex)
                            {
                                // A Win32Exception, such as avrdude not being found, puts its
                                // message where avrdude's output would be shown.
                                errorOutputString = ex.Message;
                            }

                            lblConsoleInfo.Text = errorOutputString;
                          
                            // Success is judged only by avrdude's progress text on standard error,
                            // not by its exit code.
                            if (errorOutputString.Contains("100%"))
                            {
                                lblStatus.Text = "UPGRADE SUCCESSFUL";
                            }
                            else
                            {
                                lblStatus.Text = "UPGRADE FAILED, remove the dongle/sniffer from the USB and instert it again. Wait 10 atelast seconds before pressing connect after the device have been connected.";
                            }
                            avrdudeProcess.Close();
                            avrdudeProcess.Dispose();


                            myTimer2.Enabled = false;

                            return;
                        }
                    }
                    else
                    {
                        lblStatus.Text = "WAITING FOR RESPONSE";

                    }

                }

            }



        }
    }
}
