/*
 * Hosts child views in an AbsoluteLayout and implements QBaseView's add and remove operations. A
 * negative index means the end of the children. Every operation returns false instead of letting
 * an exception escape.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Layouts;
using Qing.Lang;

namespace SolriVex.GUI
{
    internal class PanelView : QBaseView
    {
        public PanelView()
        {
            var absoluteLayout = new AbsoluteLayout();
            Raw = absoluteLayout;
        }

        /// <summary>
        /// A negative idx appends the element, and any other idx inserts it at that position. An
        /// out-of-range index throws, which is caught and reported as false.
        /// </summary>
        public override bool AddChild(View element,int idx)
        {
            try
            {
                if(idx<0)
                {
                    (Raw as AbsoluteLayout)!.Add(element);
                }
                else
                {
                    (Raw as AbsoluteLayout)!.Insert(idx,element);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool RemoveChild(int idx)
        {
            try
            {
                // A negative idx removes the last child, so with 3 children index 2 goes. On an
                // empty layout RemoveAt(-1) throws and the method returns false.
                if(idx<0)
                {
                    (Raw as AbsoluteLayout)!.RemoveAt((Raw as AbsoluteLayout)!.Children.Count-1);
                }
                else
                {
                    (Raw as AbsoluteLayout)!.Children.RemoveAt(idx);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public override bool RemoveChild(View element)
        {
            try
            {
                (Raw as AbsoluteLayout)!.Children.Remove(element);
                // Returns true whether or not the element was actually a child, because the result
                // of Remove is not checked.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
