// Stand-in for the Ellevik back-end server (not available here): the ski setting wizards that wReglages walks through,
// request and reply root "Reglage" (wiz = the wizard answered, 0 at the start; plot = the choice made). The reply is the
// next wizard: wiz, lib (its title), plots/plot{Cod, Lib}; an unknown choice or a wizard past the last gets a msg.
using System.Linq;
using System.Xml.Linq;

namespace EllevikServer.Handlers
{
    public class ReglageHandler : IHandler
    {
        public string Root
        {
            get { return "Reglage"; }
        }

        public XElement Handle(XElement xRequest, string sDevice, EllevikData data)
        {
            XElement xReglages = Accueil.Section(data).Element("Reglages");
            string sWiz = Accueil.Field(xRequest, "wiz");
            string sPlot = Accueil.Field(xRequest, "plot");

            XElement xWizard = xReglages.Elements("Wizard").FirstOrDefault(w => (string)w.Attribute("wiz") == sWiz);
            if (sWiz != "0" && xWizard?.Elements("Plot").FirstOrDefault(p => (string)p.Attribute("cod") == sPlot) == null)
            {
                return new XElement(Root, new XElement("msg", "Choix " + sPlot + " inconnu pour l'étape " + sWiz + " du réglage"));
            }

            XElement xNext = sWiz == "0" ? xReglages.Elements("Wizard").FirstOrDefault() : xWizard.ElementsAfterSelf("Wizard").FirstOrDefault();
            if (xNext == null)
            {
                return new XElement(Root, new XElement("msg", "L'étape " + sWiz + " est la dernière du réglage"));
            }

            return new XElement(Root,
                new XElement("wiz", (string)xNext.Attribute("wiz")),
                new XElement("lib", (string)xNext.Attribute("libelle")),
                new XElement("plots", xNext.Elements("Plot").Select(p => new XElement("plot",
                    new XElement("Cod", (string)p.Attribute("cod")),
                    new XElement("Lib", (string)p.Attribute("libelle"))))));
        }
    }
}
