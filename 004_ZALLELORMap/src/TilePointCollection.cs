using System.Collections.ObjectModel;

namespace ZALLELOR.Map
{
    //
    // eine sortierte Sammlung von TilePoint Objekten 
    //
    // Ziel: 
    //   Verkapselt mit TilePoint alle Unsicherheiten im oberen Detaillevel
    //   Es bleibt nur übrig:
    //    1. welche Kachel im Zoom 17 ist relevant (wo soll gerendert werden)
    //    2. welches Level liegt der Renderdarstellung in der Kachel zugrunde.
    //  
    // Der eindeutige Fall liegt in der Level 9 Darstellung zum
    // Rendern des Ausschnitts vor.
    //
    internal sealed class TilePointCollection : ObservableCollection<TilePoint>
    {
    }
}
