/*
 * Drag-and-drop handler that accepts nothing. DragOver shows no drop effect and marks the event
 * NotHandled, and Drop only sets NotHandled, replacing the base class handling.
 */
using GongSolutions.Wpf.DragDrop;
using System;
using System.Windows;

namespace SmartButtons.Classes
{
    public class WindowDropHandler : DefaultDropHandler
    {
        private readonly Action<string> _sendStatusMessage;

        public WindowDropHandler(Action<string> sendStatusMessage)
        {
            _sendStatusMessage = sendStatusMessage;
        }

        public override void DragOver(IDropInfo dropInfo)
        {
            dropInfo.Effects = DragDropEffects.None;
            dropInfo.NotHandled = true;
        }

        public override void Drop(IDropInfo dropInfo)
        {
            dropInfo.NotHandled = true;
        }
    }

}
