namespace ZALLELOR.Map
{
    /// <summary>
    /// The values of mapSourceId follow their own numbering: OSM is 1 and Here is 2.
    /// </summary>
    class MapSource
    {
        // Hauptkategorie für die Anzeige der Karteninhalte
        public enum MapTileStyleId
        {
            MapWithoutLabels = 0,
            MapWithLabels,
            SateliteWithoutLabels,
            SateliteWithLabels
        }

        // Datenquelle - OpenStreetMap (Default), einfacherer Aufruf
        // sinnvolle Alternative: Here.com
        public enum mapSourceId
        {
            Internal = 0,
            OSM = 1,
            Here = 2
        };

    }
}
