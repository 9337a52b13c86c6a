/*
 * Composite view that passes Redraw and Clear on to each sub-view, in the order given to the
 * constructor, so several views act as one IView.
 */
using System.Collections.Generic;
using ValvoRo.Device.QUALETRO.Native;

namespace RenvoNix.Device.OSD
{
    public class ContainerView : IView
    {
        private IEnumerable<IView> subViews;

        public ContainerView(params IView[] subViews)
        {
            // The params array is kept by reference; an array the caller passes directly stays
            // shared with the caller.
            this.subViews = subViews;
        }

        public void Redraw()
        {
            foreach (var view in subViews)
            {
                view.Redraw();
            }
        }

        public void Clear()
        {
            foreach (var view in subViews)
            {
                view.Clear();
            }
        }
    }
}
