namespace Quatevia.Pmsi.Pivoine.DGF.Metier.Anonymisation
{
    /// <summary>
    /// 
    /// </summary>
    public class FichierANO
    {
    }
}
