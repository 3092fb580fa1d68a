using Quatevia.Pmsi.Pivoine.DGF.Metier;

namespace Quatevia.Pmsi.PivoineOQN.Metier
{
    /// <summary>
    /// The files of the engine in the working folders.
    /// </summary>
    public static class FicAppli
    {
        public static class Export
        {
            /// <summary>The anonymised RPS.</summary>
            public static string ficRPSA { get { return Rep.Wks + "rpsa.txt"; } }
            /// <summary>The STA file written from the anonymised RPS.</summary>
            public static string ficSTA { get { return Rep.Wks + "sta.txt"; } }
            /// <summary>The anonymised RAA.</summary>
            public static string ficR3A { get { return Rep.Wks + "r3a.txt"; } }
        }

        public static class Ref
        {
            /// <summary>The diagnosis codes, one a line.</summary>
            public static string ficDiag { get { return Rep.Ref + "diag.ref"; } }
            /// <summary>The table of postal codes to geographic codes read by CodeGeo.</summary>
            public static string ficCodeGeo { get { return Rep.Ref + "codegeo.bin"; } }
        }
    }
}
