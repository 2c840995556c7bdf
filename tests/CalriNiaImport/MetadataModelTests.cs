using System;
using System.Collections.Generic;
using CalriNia.Services.MetadataProviderService;
using Xunit;

namespace Tests.CalriNiaImport
{
    /// <summary>
    /// The metadata model that the metadata service fills after a CAD import: matching and merging of
    /// datasets, and the value kind stored with each property.
    /// </summary>
    public class MetadataModelTests
    {
        [Fact]
        public void Update_TakesOverANewerDatasetOfTheSameModel_AndRefusesAnOlderOne()
        {
            var id = Guid.NewGuid();
            var properties = new Dictionary<Guid, MetadataProperties>
            {
                [Guid.NewGuid()] = new MetadataProperties { Name = "Housing" }
            };
            var local = new Metadata { Name = "Gearbox.stp" };
            var parsed = new Metadata { Id = id, Name = "Gearbox.stp", ImportState = MetadataImportState.Parsed, MetadataInformation = properties };
            var states = new List<MetadataImportState>();
            local.ImportStateChanged += states.Add;

            // Without an Id the match is made by name, from either side, and the two hash alike.
            Assert.True(parsed.Equals(local));
            Assert.Equal(local.GetHashCode(), parsed.GetHashCode());

            // The parsed dataset brings its Id and properties.
            Assert.True(local.TryUpdateData(parsed));
            Assert.Equal(id, local.Id);
            Assert.Same(properties, local.MetadataInformation);
            Assert.Equal(new[] { MetadataImportState.Parsed }, states);

            // A dataset that is less far in the import is refused, and so is one of another model.
            Assert.False(local.TryUpdateData(new Metadata { Id = id, ImportState = MetadataImportState.Processing }));
            Assert.False(local.TryUpdateData(new Metadata { Id = Guid.NewGuid(), Name = "Gearbox.stp", ImportState = MetadataImportState.Ready }));
            Assert.Equal(MetadataImportState.Parsed, local.ImportState);
        }

        [Fact]
        public void ValueKind_FollowsTheValueReadFromThePropertyTable()
        {
            Assert.Equal(MetadataValueType.Integer, MetadataValueHelper.GetMetadataValueTypeFromType(7));
            Assert.Equal(MetadataValueType.Double, MetadataValueHelper.GetMetadataValueTypeFromType(1.5));
            Assert.Equal(MetadataValueType.DateTime, MetadataValueHelper.GetMetadataValueTypeFromType(DateTime.UnixEpoch));
            Assert.Equal(MetadataValueType.Vector3, MetadataValueHelper.GetMetadataValueTypeFromType(UnityEngine.Vector3.one));
            Assert.Throws<ArgumentOutOfRangeException>(() => MetadataValueHelper.GetMetadataValueTypeFromType(Guid.Empty));
        }
    }
}
