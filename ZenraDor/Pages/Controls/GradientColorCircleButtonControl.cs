namespace ZenraDor.Pages.Controls
{
    /// <summary>
    /// Bouton rond au fond en dégradé de couleurs
    /// </summary>
    public class GradientColorCircleButtonControl : GradientColorButtonControl
    {
    }
}
