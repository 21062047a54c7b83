namespace Jalberex.Ihmp.LibraryDataControls
{
    /// <summary>Définit la signature des méthodes utilisables dans les évènements sur les données Ihmp</summary>
    /// <param name="DataChanged">Noeud qui a émis l'évènement</param>
    public delegate void EventIhmpDataNodeChanged(IhmpDataNode DataChanged);

    /// <summary>Signature de l'évènement de validation d'une saisie</summary>
    /// <param name="sender">Editeur qui a émis l'évènement</param>
    public delegate void EventDataChange(object sender);
}
