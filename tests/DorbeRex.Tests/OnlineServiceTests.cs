/*
 * Checks how the online features behave when their service calls fail: licence authentication
 * still completes but authorises neither game, the update check and coaching-pack request throw
 * WebException, and the definition downloader returns the WebException as its Result and adds
 * nothing to the model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Threading;
using DorbeRex.Business;
using RennoRio.Business;
using RennoRio.Security;
using Xunit;

namespace DorbeRex.Tests
{
    public class OnlineServiceTests
    {
        [Fact]
        public void AuthenticationEndsUnauthorisedWhenTheServiceRefuses()
        {
            LicenseAuthenticator.Authenticate("ABCD-1234");
            Assert.True(GameCoordinator.IsAuthenticationComplete);
            Assert.False(GlobalController.IsHoldemAuthorized);
            Assert.False(GlobalController.IsOmahaAuthorized);
        }

        [Fact]
        public void UpdateCheckAndCoachingPackRequestFail()
        {
            Assert.Throws<WebException>(() => GlobalController.IsNewCaddyVersionAvailable());
            Assert.Throws<WebException>(() => GlobalController.RequestNewAdvantageDownloads("ABCD-1234"));
        }

        [Fact]
        public void DefinitionDownloaderReportsTheRefusalAndTakesNothingIn()
        {
            CaddyModel model = DefinitionTests.NewModel();
            // The game type is cast to long because the dictionary's keys are long; its one entry
            // has an empty list.
            DefinitionDownloader downloader = new DefinitionDownloader(model, new Dictionary<long, List<long>> { { (long)GameType.NLHECampa, new List<long>() } });
            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            // The handler stores the result before signalling, so the read after WaitOne sees it.
            downloader.RunWorkerCompleted += (s, e) => { result = e.Result; done.Set(); };
            downloader.RunWorkerAsync();
            // WaitOne returns false after ten seconds, which fails the test instead of letting it
            // hang.
            Assert.True(done.WaitOne(10000));
            Assert.IsType<WebException>(result);
            Assert.Empty(model.AllNoteDefinitions);
        }
    }
}
