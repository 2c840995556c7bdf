/*
 * Builds the strings used to request map data for one tile from a GeoServer instance over HTTP.
 * BuildTextureRequest returns a WMS GetMap or GetFeatureInfo URL covering the tile's geographic
 * bounding box at a square pixel size. BuildElevationRequest returns the WCS endpoint, and
 * BuildElevationPost returns the XML GetCoverage body describing a padded area around the tile and
 * its grid size. All coordinates are written with the invariant culture so decimals always use a
 * period whatever the machine's locale.
 */
using System.Globalization;
using Microsoft.Geospatial;

namespace _Absorber.Infrastructure.Maps.Utility
{
    public static class MapSDKRequester
    {
        public static string BuildTextureRequest(TileId tileId, string serverAddress, string port, string layerName, int textureSize, string imageFormat,bool getMap=false)
        {
            string type;
            if (getMap)
            {
                type = "GetMap";
            }
            else
            {
                type = "GetFeatureInfo";
            }

            GeoBoundingBox tileBoundaries = TileOperations.CalculateGeoBoundingBox(tileId);
            // The bbox is minimum longitude, minimum latitude, maximum longitude, maximum
            // latitude, joined by URL-encoded commas (%2C), matching the EPSG:4326 axis order used
            // by WMS 1.1.1.
            string coordinates = tileBoundaries.BottomLeft.LongitudeInDegrees.ToString(CultureInfo.InvariantCulture) + "%2C" + tileBoundaries.BottomLeft.LatitudeInDegrees.ToString(CultureInfo.InvariantCulture) + "%2C"
                                 + tileBoundaries.TopRight.LongitudeInDegrees.ToString(CultureInfo.InvariantCulture) + "%2C" + tileBoundaries.TopRight.LatitudeInDegrees.ToString(CultureInfo.InvariantCulture);

            // The layer name goes in as given, prefixed by the URL-encoded workspace oversight:
            // (%3A is a colon); width and height both use textureSize, so the image is square.
            string uri = "http://" + serverAddress + ":" + port + "/geoserver/oversight/wms?request=" + type + "&service=WMS&version=1.1.1&layers=oversight%3A" + layerName + 
                         "&styles=&bgcolor=0x545C4D&srs=EPSG%3A4326&bbox=" + coordinates + string.Format("&width={0}", textureSize) +  string.Format("&height={0}", textureSize);

            // GetMap needs an output format, for example imageFormat png gives image/png, while
            // GetFeatureInfo instead names the layer to query.
            if (getMap)
            {
              uri = uri + "&format=image%2F" + imageFormat;
            }
            else
            {
              uri = uri + "&query_layers=oversight%3A" + layerName;
            }

            return uri;
        }

        /// <summary>
        /// The URL carries no query; every coverage parameter is in the XML built by
        /// BuildElevationPost.
        /// </summary>
        public static string BuildElevationRequest(string serverAddress, string port)
        {
            string uri = "http://" + serverAddress + ":" + port + "/geoserver/oversight/wcs";
            return uri;
        }

        public static string BuildElevationPost(TileId tileId, string layerName, int tileResolution)
        {
            
            // Tiles with a level of detail below 4 get an empty string instead of a request body.
            if (TileOperations.CalculateLevelOfDetail(tileId).Value < 4)
            {
                return "";
            }
            // Pixel -1 and pixel tileResolution lie one pixel outside each edge, so the envelope
            // grows by one pixel on every side; with tileResolution 256 the corners are pixels -1
            // and 256.
            LatLon paddedCornerStart = TileOperations.CalculateLatLongAtPixel(tileId, -1, -1, tileResolution, tileResolution);
            LatLon paddedCornerEnd = TileOperations.CalculateLatLongAtPixel(tileId, tileResolution, tileResolution, tileResolution, tileResolution);
            var paddedBoundaries = new GeoBoundingBox(paddedCornerStart, paddedCornerEnd);
            string lowerCorner = paddedBoundaries.BottomLeft.LongitudeInDegrees.ToString(CultureInfo.InvariantCulture) + " " + paddedBoundaries.BottomLeft.LatitudeInDegrees.ToString(CultureInfo.InvariantCulture);
            string upperCorner = paddedBoundaries.TopRight.LongitudeInDegrees.ToString(CultureInfo.InvariantCulture) + " " + paddedBoundaries.TopRight.LatitudeInDegrees.ToString(CultureInfo.InvariantCulture);

            // The envelope is given in EPSG:4326 with longitude first in each gml:pos, the grid
            // runs from 0 to tileResolution + 2 on both axes (0 to 258 for 256), and the result is
            // requested as a GeoTIFF in EPSG:3857.
            string xmlContent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>" +
                "<GetCoverage version=\"1.0.0\" service=\"WCS\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" " +
                "xmlns=\"http://www.opengis.net/wcs\" xmlns:ows=\"http://www.opengis.net/ows/1.1\" " +
                "xmlns:gml=\"http://www.opengis.net/gml\" xmlns:ogc=\"http://www.opengis.net/ogc\" " +
                "xsi:schemaLocation=\"http://www.opengis.net/wcs http://schemas.opengis.net/wcs/1.0.0/getCoverage.xsd\">\r\n  " +
                "<sourceCoverage>oversight:" + layerName + "</sourceCoverage>\r\n  " +
                "<domainSubset>\r\n    <spatialSubset>\r\n      <gml:Envelope srsName=\"EPSG:4326\">\r\n        <gml:pos>" + lowerCorner +
                "</gml:pos>\r\n        <gml:pos>" + upperCorner + "</gml:pos>\r\n      </gml:Envelope>" +
                "\r\n      <gml:Grid dimension=\"2\">\r\n        <gml:limits>\r\n          <gml:GridEnvelope>\r\n            <gml:low>0 0</gml:low>" +
                "\r\n            <gml:high>" + (tileResolution + 2) + " " + (tileResolution + 2) + "</gml:high>" +
                "\r\n          </gml:GridEnvelope>\r\n        </gml:limits>\r\n        <gml:axisName>x</gml:axisName>\r\n        <gml:axisName>y</gml:axisName>" +
                "\r\n      </gml:Grid>\r\n    </spatialSubset>\r\n  </domainSubset>\r\n  " +
                "<output>\r\n    <crs>EPSG" + ":3857" + "</crs>\r\n    <format>GeoTIFF</format>\r\n  </output>\r\n</GetCoverage>";
            return xmlContent;
        }
    }
}
