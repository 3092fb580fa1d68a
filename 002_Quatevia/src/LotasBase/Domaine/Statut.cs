namespace Quatevia.LotasBase.Domaine
{
    /// <summary>
    /// The status of the facility: public (ex-DG) or private (ex-OQN).
    /// </summary>
    public enum Statut
    {
        Public,
        Prive
    }
}
