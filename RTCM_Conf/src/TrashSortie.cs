using System.Windows.Controls;

namespace RTCM_Conf
{
    /// <summary>
    /// What a trigger row of an output's panel carries as its DataContext, and drags.
    /// </summary>
    public class TrashSortie
    {
    }

    public class TrashSortie2 : TrashSortie
    {
        public Trigger Trigger { get; }
        public RTCM_Sortie Sortie { get; }
        public StackPanel Panel { get; }
        public RTCM_Sortie Owner { get; }

        public TrashSortie2(Trigger trigger, RTCM_Sortie sortie, StackPanel panel, RTCM_Sortie owner)
        {
            Trigger = trigger;
            Sortie = sortie;
            Panel = panel;
            Owner = owner;
        }
    }
}
