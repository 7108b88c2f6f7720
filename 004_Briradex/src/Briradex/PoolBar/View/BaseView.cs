/*
 * Abstract WPF UserControl base class for pool bar views. Its public Initialize and Uninitialize
 * only call the OnInit and OnUninit hooks. Those hooks do nothing by default, and subclasses such
 * as TemplateView override them.
 */
using System.Windows.Controls;

namespace Briradex.PoolBar.View
{
    public abstract class BaseView : UserControl
    {
        /// <summary>
        /// initialize
        /// </summary>
        public void Initialize()
        {
            this.OnInit();
        }

        /// <summary>
        /// uninitialize
        /// </summary>
        public void Uninitialize()
        {
            this.OnUninit();
        }

        protected virtual void OnInit() { }
        protected virtual void OnUninit() { }
    }
}
