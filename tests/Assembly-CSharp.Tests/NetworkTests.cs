/*
 * Drives the RemoteDataService attached to UIManager.Instance against the fresh in-process backend
 * that BackendTest starts for each test. Every async call goes through Run, which pumps engine
 * frames until the task completes. The constructor builds both game objects before any test body
 * runs, and tests that need a session call LogIn first. The tests expect Login's int result to be
 * 0 on success, 1 on wrong credentials and 2 when the server cannot be reached. Store, locked on
 * its Gate, lets a test change the backend's data partway through.
 */
using System;
using System.IO;
using DORRATEC;
using DORRATEC.Download;
using DORRATEC.NetworkService;
using UnityEngine;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The network layer as the screens reach it: UIManager.Instance.remoteDataService against the backend.</summary>
    public class NetworkTests : BackendTest
    {
        /// <summary>
        /// Read back through UIManager.Instance, so the tests use the service the way the screens
        /// do; this relies on the component just added being the one Instance returns.
        /// </summary>
        private readonly RemoteDataService remote;

        public NetworkTests()
        {
            // The UIManager must exist before its remoteDataService field is set, so these two
            // lines cannot swap.
            var ui = new GameObject("UIManager").AddComponent<UIManager>();
            ui.remoteDataService = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();
            remote = UIManager.Instance.remoteDataService;
        }

        /// <summary>
        /// Fails the calling test at once unless Login answers 0, so later assertions never run
        /// without a session.
        /// </summary>
        private void LogIn() => Assert.Equal(0, Run(() => remote.Login("demo@example.com", "Demo1234!")));

        [Fact]
        public void LoginAnswersOkWrongCredentialsOrFailure()
        {
            // The password differs from the valid one only in the case of its first letter, so a 1
            // here means the check is case-sensitive; the failed attempt must also leave no email
            // behind.
            Assert.Equal(1, Run(() => remote.Login("demo@example.com", "demo1234!")));
            Assert.Null(remote.GetEmail());

            LogIn();
            Assert.Equal("Dana Demo demo@example.com", remote.GetGivenName() + " " + remote.GetFamilyName() + " " + remote.GetEmail());
            Assert.Equal("img-user-1", Run(() => remote.GetUserInfo()).imageId);

            // Port 1 has no listener, so the connection fails and Login answers 2; for this to
            // work, the service must read API_BASE_URL at call time rather than once at
            // construction.
            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:1");
            Assert.Equal(2, Run(() => remote.Login("demo@example.com", "Demo1234!")));
        }

        [Fact]
        public void ARefusedTokenGivesNoData()
        {
            // Before any login there is no token, and the service yields null instead of throwing.
            Assert.Null(Run(() => remote.GetAllProjectsAsync(20)));
            LogIn();
            // Deleting the user from the store under its lock leaves the client holding a token
            // the backend now refuses, and the service again yields null.
            lock (Store.Gate) Store.Users.Remove(Store.UserByEmail("demo@example.com"));
            Assert.Null(Run(() => remote.GetAllProjectsAsync(20)));
        }

        [Fact]
        public void ProjectsAndSpecsComeInPages()
        {
            LogIn();
            // With one project per page, pages 0 and 1 each hold a single, different project,
            // while count is the total across pages (2), not the page size.
            var first = Run(() => remote.GetAllProjectsAsync(1, 0));
            var second = Run(() => remote.GetAllProjectsAsync(1, 1));
            Assert.Equal(2, first.count);
            Assert.NotEqual(Assert.Single(first.projects).id, Assert.Single(second.projects).id);

            // Three specs per page, page 1: the page starts at spec 3 of 4, so only one spec is
            // left on it.
            var specs = Run(() => remote.GetAllSpecsAsync(3, 1));
            Assert.Equal(4, specs.count);
            Assert.Single(specs.specs);
        }

        [Fact]
        public void ProductImageIsFetchedIntoATextureAndCached()
        {
            LogIn();
            // The first product of series 1001 supplies the image; the fetch must give a 256×256
            // texture and write fileId_256.png into the product image cache folder.
            var product = Run(() => remote.SearchProductsAsync(RequestQueries.ProductSearchBySeriesID("1001"), default))[0];
            var texture = Run(() => remote.GetProductImageOutsideOfSpecAsync(product));
            Assert.Equal((256, 256), (texture.width, texture.height));
            Assert.True(File.Exists(Path.Combine(AssetPathCommon.GetProductImageCachePath(), product.file.images.main.fileId + "_256.png")));
        }
    }
}
