/*
 * Checks two deep cloners on small object graphs. A parent-child cycle must be rebuilt inside the
 * clone rather than point back at the original. A type whose only constructor taking its own type
 * also takes extra parameters must be cloned by copying its fields.
 */
using Fax.Reflection;
using Xunit;

namespace Fax.Suite.Tests.Fax
{
    /// <summary>
    /// Fax.Reflection.Cloner and WelleTec.Tools.Cloner: deep clones of object graphs.
    /// </summary>
    public class ClonerTests
    {
        public class Node
        {
            public Node Parent;
            public Node Child;
        }

        [Fact]
        public void CloneKeepsBackReferences()
        {
            var root = new Node();
            root.Child = new Node { Parent = root };
            var clone = Cloner.Clone(root);
            Assert.NotSame(root, clone);
            Assert.NotSame(root.Child, clone.Child);
            // The back reference lands on the cloned root, so each original object maps to one
            // clone that is reused wherever it is referenced.
            Assert.Same(clone, clone.Child.Parent);

            var toolsClone = (Node)global::WelleTec.Tools.Cloner.Clone(root);
            Assert.Same(toolsClone, toolsClone.Child.Parent);
        }

        public class Linked
        {
            public int Value;
            public Linked() { }
            public Linked(Linked previous, int value) { Value = value; }
        }

        [Fact]
        public void CloneOfTypeWithoutCopyConstructorCopiesFields()
        {
            // a constructor taking the own type plus more parameters is no copy constructor
            var clone = Cloner.Clone(new Linked { Value = 4 });
            Assert.Equal(4, clone.Value);
        }
    }
}
