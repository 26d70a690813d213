/*
 * Drag-and-drop handler that only accepts drops inside the list the drag started from, so items
 * are reordered within that list. Drags coming from any other control get no insert adorner or
 * move effect from this handler.
 */
using System.Windows;
using System.Windows.Controls;
using GongSolutions.Wpf.DragDrop;
using SmartButtons.Classes;

namespace SmartButtons.Controls
{
    public class ListBoxCustomDropHandler : DefaultDropHandler
    {
        public override void DragOver(IDropInfo dropInfo)
        {
            // Same-list drags show an insertion line and are treated as moves.
            if (dropInfo.VisualTarget == dropInfo.DragInfo.VisualSource)
            {
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.NotHandled = dropInfo.VisualTarget == dropInfo.DragInfo.VisualSource;
            }
        }

        public override void Drop(IDropInfo dropInfo)
        {
            if (dropInfo?.DragInfo != null && dropInfo.VisualTarget == dropInfo.DragInfo.VisualSource)
            {
                var itemControl = dropInfo.VisualTarget as ItemsControl;
                var icollection = itemControl?.Items;

                if (icollection == null)
                {
                    return;
                }

                // Sort descriptions are cleared before the base handler moves the item. After the
                // move, ButtonsOrdinal saves the new order. Drops onto a target that is not an
                // ItemsControl return without doing anything.
                MoveButtonsPosition.ClearSortDescriptions(icollection);
                base.Drop(dropInfo);                
                ButtonsOrdinal.UpdateAndSaveKolejnoscCollection();
            }
        }
    }
}
