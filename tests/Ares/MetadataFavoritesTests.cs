using System;
using System.Collections.Generic;
using System.IO;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.Services.MetadataProviderService;
using Newtonsoft.Json;
using Tests.CalriNiaServices;
using Xunit;

namespace Tests.Ares
{
    /// <summary>
    /// Metadata favourites: the scene installer's metadata manager keeps the properties a user marks as favourite in
    /// Favorites.json in the space folder's Metadata folder, keyed by the properties' id; unmarking the last one of an id drops
    /// that id from the file.
    /// </summary>
    [Collection(AresAppCollection.Name)]
    public class MetadataFavoritesTests
    {
        private readonly AresAppFixture _app;
        public MetadataFavoritesTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AFavouriteIsWrittenToFavoritesJsonAndDroppedWhenUnmarked()
        {
            Assert.True(_app.AllServicesInitialized);
            var manager = _app.Session.Container.Resolve<MetadataManager>();
            Assert.True(_app.Session.TickUntil(() => manager.MetadataFavoritesPath != null, 10));
            Assert.Equal("Favorites.json", Path.GetFileName(manager.MetadataFavoritesPath));
            var material = new MetadataProperty { MetadataPropertiesId = Guid.NewGuid(), Key = "Material" };
            var mass = new MetadataProperty { MetadataPropertiesId = material.MetadataPropertiesId, Key = "Mass" };

            HashSet<string> Saved()
            {
                try
                {
                    var saved = JsonConvert.DeserializeObject<Dictionary<Guid, HashSet<string>>>(File.ReadAllText(manager.MetadataFavoritesPath));
                    return saved != null && saved.TryGetValue(material.MetadataPropertiesId, out var names) ? names : new HashSet<string>();
                }
                catch (Exception e) when (e is IOException || e is JsonException) { return null; } // being written
            }

            // One click at a time: each mark rewrites the whole file.
            manager.SetMetadataPropertyAsFavorite(material);
            Assert.True(_app.Session.TickUntil(() => Saved()?.SetEquals(new[] { "Material" }) == true, 10));
            manager.SetMetadataPropertyAsFavorite(mass);
            Assert.True(_app.Session.TickUntil(() => Saved()?.SetEquals(new[] { "Material", "Mass" }) == true, 10));
            Assert.True(material.IsFavorite);
            Assert.True(manager.IsSelectedFavorite(mass));

            manager.UnsetMetadataPropertyAsFavorite(material);
            Assert.True(_app.Session.TickUntil(() => Saved()?.SetEquals(new[] { "Mass" }) == true, 10));
            Assert.False(material.IsFavorite);
            manager.UnsetMetadataPropertyAsFavorite(mass);
            Assert.True(_app.Session.TickUntil(() => Saved()?.Count == 0, 10));
            Assert.DoesNotContain(material.MetadataPropertiesId.ToString(), File.ReadAllText(manager.MetadataFavoritesPath));
        }
    }
}
