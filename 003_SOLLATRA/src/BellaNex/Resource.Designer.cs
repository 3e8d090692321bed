namespace BellaNex
{
    [global::System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode]
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("BellaNex.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static global::System.Drawing.Bitmap blue
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("blue", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap blue_flat
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("blue_flat", resourceCulture); }
        }

        internal static global::System.Drawing.Bitmap gray
        {
            get { return (global::System.Drawing.Bitmap)ResourceManager.GetObject("gray", resourceCulture); }
        }
    }
}
