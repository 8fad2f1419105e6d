namespace ActualizacoesClientFENLARIA {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Imagens {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ActualizacoesClientFENLARIA.Imagens", typeof(Imagens).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Drawing.Icon unknown {
            get {
                return ((global::System.Drawing.Icon)(ResourceManager.GetObject("unknown")));
            }
        }
    }
}
