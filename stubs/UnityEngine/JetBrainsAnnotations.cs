// Stand-in for the copy of JetBrains.Annotations that Unity's engine assembly carries. The NuGet package's
// NotNull/ItemNotNull do not allow the [return: ...] target that InitMelravan uses, so Unity's copy is stood in for.
using System;

namespace JetBrains.Annotations
{
    [AttributeUsage(AttributeTargets.All)] public sealed class NotNullAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class ItemNotNullAttribute : Attribute { }
}
