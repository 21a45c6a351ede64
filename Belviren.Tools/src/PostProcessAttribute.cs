/*
 * Attribute that names a post-processor type for a constructor, method or property; several may be
 * placed on one member.
 */
using System;

namespace Belviren.Tools
{
   [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property, AllowMultiple = true)]
   public class PostProcessAttribute : Attribute
   {
      private IPostProcessor postprocessor;

      public PostProcessAttribute(Type postProcessorType)
      {
         // The type needs a public parameterless constructor; a type that does not implement
         // IPostProcessor gives null here and leads to an ArgumentException.
         this.postprocessor = Activator.CreateInstance(postProcessorType) as IPostProcessor;
         if (this.postprocessor == null)
         {
            throw new ArgumentException($"{postProcessorType.Name} must implement IPostProcessor");
         }
      }

      public IPostProcessor Processor => postprocessor;
   }
}
