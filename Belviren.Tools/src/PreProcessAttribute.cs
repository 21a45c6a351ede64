/*
 * Attribute that names a pre-processor type for a constructor, method or property; several may be
 * placed on one member.
 */
using System;

namespace Belviren.Tools
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
    public class PreProcessAttribute : Attribute
    {
        private IPreProcessor preprocessor;

        public PreProcessAttribute(Type preProcessorType)
        {
            // The type needs a public parameterless constructor; a type that does not implement
            // IPreProcessor gives null here and leads to an ArgumentException.
            this.preprocessor = Activator.CreateInstance(preProcessorType) as IPreProcessor;
            if (this.preprocessor == null)
            {
                throw new ArgumentException($"{preProcessorType.Name} must implement IPreProcessor");
            }
        }

        public IPreProcessor Processor => preprocessor;
    }
}
