using System.Collections.Generic;

namespace RTCM_Conf
{
    /// <summary>
    /// One selector of a button (SEL1, SEL2 or SEL3), with the outputs that it commands.
    /// </summary>
    public class Trigger
    {
        public string displayName { get; set; }
        public bool isActive { get; set; }
        public List<RTCM_Sortie> Sorties { get; set; } = new List<RTCM_Sortie>();
        public RTCM_Bouton Parent { get; set; }
        public string Name { get; set; }

        public Trigger()
        {
        }

        public Trigger(Trigger trigger)
        {
            Parent = trigger.Parent;
            Name = trigger.Name;
        }
    }
}
