using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DORRATEC;
using DORRATEC.Download;
using DORRATEC.NetworkService;
using UnityEngine;
using VSBCommon.Remote.Types;
using Xunit;

namespace AssemblyCSharp.Tests
{
    /// <summary>The network layer as the screens reach it: UIManager.Instance.remoteDataService against the backend.</summary>
    public class NetworkTests : BackendTest
    {
        private readonly RemoteDataService remote;

        public NetworkTests()
        {
            var ui = new GameObject("UIManager").AddComponent<UIManager>();
            ui.remoteDataService = new GameObject("RemoteDataService").AddComponent<RemoteDataService>();
            remote = UIManager.Instance.remoteDataService;
        }

        private void LogIn() => Assert.Equal(0, Run(() => remote.Login("demo@example.com", "Demo1234!")));

        [Fact]
        public void LoginAnswersOkWrongCredentialsOrFailure()
        {
            Assert.Equal(1, Run(() => remote.Login("demo@example.com", "demo1234!")));
            Assert.Null(remote.GetEmail());

            LogIn();
            Assert.Equal("Dana Demo demo@example.com", remote.GetGivenName() + " " + remote.GetFamilyName() + " " + remote.GetEmail());
            Assert.Equal("img-user-1", Run(() => remote.GetUserInfo()).imageId);

            Environment.SetEnvironmentVariable("API_BASE_URL", "http://127.0.0.1:1");
            Assert.Equal(2, Run(() => remote.Login("demo@example.com", "Demo1234!")));
        }

        [Fact]
        public void ARefusedTokenGivesNoData()
        {
            Assert.Null(Run(() => remote.GetAllProjectsAsync(20)));
            LogIn();
            lock (Store.Gate) Store.Users.Remove(Store.UserByEmail("demo@example.com"));
            Assert.Null(Run(() => remote.GetAllProjectsAsync(20)));
        }

        [Fact]
        public void ListsFollowTheChosenParent()
        {
            var canada = Run(() => remote.GetCountriesListAsync()).Single(c => c.value == "Canada");
            Assert.Equal(new[] { "Ontario", "Quebec", "British Columbia" }, Run(() => remote.GetStatesListAsync(canada.id.ToString())).Select(s => s.value));
            Assert.Equal("Architect", Run(() => remote.GetFirmTypeListAsync())[0].value);
        }

        [Fact]
        public void ProductAndSeriesSearches()
        {
            LogIn();
            var products = Run(() => remote.SearchProductsAsync(RequestQueries.ProductSearchByNumber("S100", false), default));
            Assert.Equal(4, products.Length);
            Assert.Equal(4, remote.OrganizeProductsBySeriesNumber(products)["1001"].Length);

            var material = Run(() => remote.GetCategoryFiltersAsync("101")).Single(f => f.value == "material");
            material.values = material.values.Where(v => v.value == "Phenolic").ToArray();
            var series = Run(() => remote.SearchSeriesAsync(RequestQueries.SeriesSearchByCategoryIDs("101", new List<CategoryFilterResult> { material }), default));
            Assert.Equal("P200", Assert.Single(series).productNumber);

            // The fallback the search screen sends when a drawing gives no filters.
            Assert.Empty(Run(() => remote.SearchSeriesAsync(RequestQueries.ProductSearchByADAFilters("{\"and\":[{\"category\":{\"eq\":-1}}]}"), default)));
        }

        [Fact]
        public void ProjectsAndSpecsComeInPages()
        {
            LogIn();
            var first = Run(() => remote.GetAllProjectsAsync(1, 0));
            var second = Run(() => remote.GetAllProjectsAsync(1, 1));
            Assert.Equal(2, first.count);
            Assert.NotEqual(Assert.Single(first.projects).id, Assert.Single(second.projects).id);

            var specs = Run(() => remote.GetAllSpecsAsync(3, 1));
            Assert.Equal(4, specs.count);
            Assert.Single(specs.specs);
        }

        [Fact]
        public void SpecIsCreatedRenamedAndDeleted()
        {
            LogIn();
            string id = Run(() => remote.CreateNewSpecAsync("Lobby")).id.ToString();
            Run(() => remote.RenameSpecAsync(id, "Main Lobby", false));
            Assert.Equal("Main Lobby", Run(() => remote.GetSpecAsync(id)).name);
            Assert.Equal(id, Assert.Single(Run(() => remote.GetSpecsByNameAsync(10, 0, "lobby")).specs).id.ToString());

            Run(() => remote.DeleteSpecAsync(id));
            Assert.Null(Run(() => remote.GetSpecAsync(id)));
        }

        [Fact]
        public void ValidationGivesWhatADrawingMissesAndTheSearchThatFillsIt()
        {
            LogIn();
            // The open spec; the application's start (config, first state) is not this test's.
            var app = new GameObject("VsbApplication").AddComponent<VsbApplication>();
            app.enabled = false;
            app.specId = "21";

            Assert.Null(Run(() => remote.ValidateDrawing("31")));
            Assert.Equal(3, Run(() => remote.ValidateDrawing("32")).GetFailedLog().Length);

            var pilaster = Assert.Single(Run(() => remote.ValidateDrawing("32", "102")).missing);
            string query = RequestQueries.CombineValidateFiltersWithCategoryFilters(pilaster.filters, new List<CategoryFilterResult>());
            Assert.Equal("AP10", Assert.Single(Run(() => remote.SearchSeriesAsync(query, default))).productNumber);
        }

        [Fact]
        public void ProductImageIsFetchedIntoATextureAndCached()
        {
            LogIn();
            var product = Run(() => remote.SearchProductsAsync(RequestQueries.ProductSearchBySeriesID("1001"), default))[0];
            var texture = Run(() => remote.GetProductImageOutsideOfSpecAsync(product));
            Assert.Equal((256, 256), (texture.width, texture.height));
            Assert.True(File.Exists(Path.Combine(AssetPathCommon.GetProductImageCachePath(), product.file.images.main.fileId + "_256.png")));
        }
    }
}
