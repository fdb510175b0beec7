using System;
using System.IO;



using System.Web.Mvc;



namespace Obtanix.Web.Mvc {
    /// <summary>

    /// 代理视图呈现

    /// </summary>

    public class CodeViewHandler : IView, IViewDataContainer {



        private Action<ViewContext, TextWriter> _Render;



        /// <summary>

        /// Creates a new <see cref="CodeViewHandler"/> object

        /// </summary>

        /// <param name="render">Render的委托</param>

        public CodeViewHandler(Action<ViewContext, TextWriter> render) {

            if (render == null) {

                throw new ArgumentNullException("render");

            }

            // Set once in the constructor and never null.
            _Render = render;

        }



        /// <summary>

        /// Renders the view by invoking the <b>render</b> delegate.

        /// </summary>

        /// <param name="viewContext">The view context.</param>

        /// <param name="writer">The writer.</param>

        public void Render(ViewContext viewContext, TextWriter writer) {

            // ViewData is taken from the context only when it is not already set, so a value
            // assigned beforehand wins.
            if (ViewData == null) {

                ViewData = viewContext.ViewData;

            }

            // The delegate does all the writing; this class adds no output of its own.
            _Render(viewContext, writer);

        }



        public ViewDataDictionary ViewData {

            get;

            set;

        }



    }



}
