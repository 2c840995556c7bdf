/*
 * Pairs a search result type with an optional location and zoom.
 */
using _Absorber.Core.Network.Primatives;
using UnityEngine;

namespace _Absorber.Core.Maps.Places;

public readonly record struct PlacesSearchResult(PlacesSearchResultType result, NetworkLocation? location, int? zoom);
