using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using SOLLATRA.SeaTag.SeaLib.AutoUpdate;
using Tests.Core;
using Xunit;

namespace Tests.SeaDockUpdate
{
    /// <summary>
    /// AutoUpdateDialog.ShowIfUpdateAvailable, which SeaDock's update check calls, against the update
    /// file of the stand-in server (stubs/update-server, newest SeaDock 2.1.0.7), read here from its
    /// folder. Its message box must not meet the tracking display's forms.
    /// </summary>
    [Collection("WinForms")]
    public class AutoUpdateDialogTests
    {
        static readonly string Url = new Uri(UpdateServerFixture.RepoPath("stubs", "update-server", "software", "Application_Updates.xml")).AbsoluteUri;

        /// <summary>A settings class like SeaDock.Properties.Settings, in an assembly of the given name and version.</summary>
        static ApplicationSettingsBase SettingsOf(string app, string version)
        {
            var assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName(app) { Version = new Version(version) }, AssemblyBuilderAccess.Run);
            var type = assembly.DefineDynamicModule(app).DefineType(app + ".Settings", TypeAttributes.Public, typeof(ApplicationSettingsBase)).CreateType();
            return (ApplicationSettingsBase)Activator.CreateInstance(type);
        }

        [Fact]
        public void NewerVersionIsShownAndLatestIsUpToDate()
        {
            bool result = true;
            var check = new Thread(() => result = AutoUpdateDialog.ShowIfUpdateAvailable(SettingsOf("SeaDock", "2.0.5.0"), Url)) { IsBackground = true };
            check.Start();
            Form box = null;
            for (int i = 0; i < 100 && box == null; i++)
            {
                Thread.Sleep(100);
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "SeaDock Update");
            }
            Assert.NotNull(box);
            box.Invoke((Action)box.Close);
            check.Join();
            Assert.False(result);

            Assert.True(AutoUpdateDialog.ShowIfUpdateAvailable(SettingsOf("SeaDock", "2.1.0.7"), Url));
        }

        [Fact]
        public void UnlistedApplicationIsNotUpToDate()
        {
            Assert.False(AutoUpdateDialog.ShowIfUpdateAvailable(SettingsOf("SeaDockX", "1.0.0.0"), Url));
        }
    }
}
