/*
 * Drives the upgrader form end to end through reflection, against a serial device served by a
 * Python script, checking that the form opens, lists ports, flashes firmware, fails cleanly and
 * disconnects. The Dongle fixture is created once for the test class, so every test shares its
 * working folder, port path and flash file. Connect opens the form, picks the fixture's port and
 * clicks the connect button. Upgrade adds a wait for the device's bytes and one manual timer tick,
 * so the reply is handled without the real timer. Private members are looked up by name, so
 * renaming them in the form breaks these tests.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
namespace Uppgrade_Tool.Tests
{
    // Starts the stand-in dongle (stubs/dongle.py) and makes a new folder current, as the user's working folder.
    public class Dongle : IDisposable
    {
        /// <summary>
        /// The port is a file path: the constructor deletes it, then waits for it to exist again
        /// before any test runs.
        /// </summary>
        public const string Port = "/dev/ttyUSB0";
        public readonly string FlashFile;
        Process process;

        public Dongle()
        {
            // Each fixture gets a new random temp folder as the current directory, so the firmware
            // file written by tests and the flash file both land there.
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            FlashFile = Path.GetFullPath("flash.bin");
            // Removing a leftover port file first means the wait below only ends once this run's
            // script has made it.
            File.Delete(Port);
            // Walks four folders up from the test binaries to the repository's stubs folder, so
            // changing the output folder depth breaks this path.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/dongle.py");
            process = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" " + Port + " \"" + FlashFile + "\"") { UseShellExecute = false });
            // SpinUntil returns false on timeout without throwing, so a script that fails to start
            // only shows up later as a missing port.
            SpinWait.SpinUntil(() => File.Exists(Port), 5000);
        }

        public void Dispose()
        {
            process.Kill();
            File.Delete(Port);
        }
    }

    public class UpgraderTests : IClassFixture<Dongle>
    {
        const string Firmware = "WirelessConfiguration.fw_uppgrade.encrypted.bin";
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        Dongle dongle;

        public UpgraderTests(Dongle dongle)
        {
            this.dongle = dongle;
        }

        static T Field<T>(Form form, string name)
        {
            // A wrong field name makes GetField return null, and the GetValue call then throws
            // NullReferenceException.
            return (T)typeof(VelsavoUppgrader).GetField(name, Private).GetValue(form);
        }

        static ComboBox ListPorts(VelsavoUppgrader form)
        {
            ComboBox combo = Field<ComboBox>(form, "comboComPorts");
            // Calls the protected OnMouseDown directly, which fills the port list without a real
            // click or a visible window.
            typeof(Control).GetMethod("OnMouseDown", Private).Invoke(combo, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            return combo;
        }

        static VelsavoUppgrader Connect()
        {
            VelsavoUppgrader form = new VelsavoUppgrader();
            form.Show();
            ComboBox combo = ListPorts(form);
            // Setting SelectedItem only takes effect if the port is in the list, which the assert
            // checks before clicking connect.
            combo.SelectedItem = Dongle.Port;
            Assert.Equal(Dongle.Port, combo.SelectedItem);
            Field<Button>(form, "button1").PerformClick();
            return form;
        }

        static void Tick(VelsavoUppgrader form)
        {
            // Calling the handler directly lets tests decide exactly when a tick happens instead
            // of waiting for the timer.
            typeof(VelsavoUppgrader).GetMethod("myTimer2_Tick", Private).Invoke(form, new object[] { form.myTimer2, EventArgs.Empty });
        }

        static VelsavoUppgrader Upgrade()
        {
            VelsavoUppgrader form = Connect();
            Assert.Equal("DISCONNECT", Field<Button>(form, "button1").Text);
            Assert.Equal("UPGRADE STARTING", Field<Label>(form, "lblStatus").Text);
            // Waits up to five seconds for six buffered bytes, so the single tick below has the
            // device's answer to read.
            SpinWait.SpinUntil(() => Field<SerialPort>(form, "_port").BytesToRead >= 6, 5000);
            Tick(form);
            return form;
        }

        [Fact]
        public void MainOpensTheUpgraderWindow()
        {
            Form opened = null;
            EventHandler close = null;
            // The handler removes itself so it runs once; closing the only open form ends
            // Application.Run and lets Main return.
            close = (sender, e) => { Application.Idle -= close; opened = Application.OpenForms[0]; opened.Close(); };
            Application.Idle += close;
            typeof(VelsavoUppgrader).Assembly.EntryPoint.Invoke(null, null);
            Assert.IsType<VelsavoUppgrader>(opened);
            Assert.Equal("Velsavo LAN-WMBUS-D1-TC upgrader for 7,3 and newer", opened.Text);
            Assert.StartsWith("The tools uses avrdude", Field<Label>(opened, "lblLicense").Text);
        }

        [Fact]
        public void MouseDownListsTheSerialPorts()
        {
            using (VelsavoUppgrader form = new VelsavoUppgrader())
            {
                ComboBox combo = ListPorts(form);
                Assert.Equal(SerialPort.GetPortNames(), combo.Items.Cast<string>());
                Assert.Contains(Dongle.Port, combo.Items.Cast<string>());
                Assert.Equal(ComboBoxStyle.DropDownList, combo.DropDownStyle);
            }
        }

        [Fact]
        public void UpgradeWritesTheFirmwareToTheDongle()
        {
            // Random content makes a match with the flash file unlikely unless the bytes really
            // were written.
            byte[] firmware = new byte[300];
            new Random().NextBytes(firmware);
            File.WriteAllBytes(Firmware, firmware);
            using (VelsavoUppgrader form = Upgrade())
            {
                Assert.Equal("UPGRADE SUCCESSFUL", Field<Label>(form, "lblStatus").Text);
                Assert.Contains("100%", Field<Label>(form, "lblConsoleInfo").Text);
                // Only the first 300 bytes are compared, since the flash file may be longer than
                // the image.
                Assert.Equal(firmware, File.ReadAllBytes(dongle.FlashFile).Take(firmware.Length));
            }
        }

        [Fact]
        public void UpgradeFailsWhenAvrdudeFailsOrIsMissing()
        {
            // Without the firmware file, flashing fails even though the tool itself is found.
            File.Delete(Firmware);
            using (VelsavoUppgrader form = Upgrade())
            {
                Assert.StartsWith("UPGRADE FAILED, remove the dongle", Field<Label>(form, "lblStatus").Text);
            }
            string path = Environment.GetEnvironmentVariable("PATH");
            // With PATH set to the working folder alone, the flashing tool cannot be found; the
            // finally block restores PATH for the other tests in the process.
            Environment.SetEnvironmentVariable("PATH", Environment.CurrentDirectory);
            try
            {
                using (VelsavoUppgrader form = Upgrade())
                {
                    Assert.StartsWith("UPGRADE FAILED, remove the dongle", Field<Label>(form, "lblStatus").Text);
                    Assert.Contains("avrdude", Field<Label>(form, "lblConsoleInfo").Text);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void NoAnswerInTimeFailsTheUpgrade()
        {
            using (VelsavoUppgrader form = Connect())
            {
                // Lowering the limit to 2 lets the timeout be reached by the manual tick, which
                // the assert below expects.
                typeof(VelsavoUppgrader).GetField("TimeoutTicks", Private).SetValue(form, 2);
                Tick(form);
                Assert.StartsWith("UPGRADE FAILED check the com port", Field<Label>(form, "lblStatus").Text);
                // Clicking again disconnects and closes the port, so the shared port is free for
                // later tests.
                Field<Button>(form, "button1").PerformClick();
            }
        }

        [Fact]
        public void DisconnectStopsTheUpgrade()
        {
            using (VelsavoUppgrader form = Connect())
            {
                Button button = Field<Button>(form, "button1");
                button.PerformClick();
                Assert.False(form.myTimer2.Enabled);
                Assert.False(Field<SerialPort>(form, "_port").IsOpen);
                Assert.Equal("Connect", button.Text);
            }
        }
    }
}
