/*
 * Wraps managed nodes in a class hierarchy that follows NodeType. BaseNode.Create reads a managed
 * node's type, rebuilds it as the matching managed subtype through Clone, and builds the matching
 * wrapper. Each wrapper keeps the device and the node in BaseNode, and keeps a typed reference to
 * the same node in its own private m_vNode. Every accessor forwards straight to the managed node
 * with no caching in this layer. CategoryNode and EnumerationNode create further wrappers for
 * their children and pass the same device down.
 */
using System;

namespace RalroDex
{
    public class BaseNode
    {
        /// <summary>
        /// Builds a new ManagedT by reflection, using its constructor that takes the one base node.
        /// Activator throws MissingMethodException if ManagedT has no matching public constructor.
        /// </summary>
        private static ManagedT Clone<ManagedT>(ManagedRalroDexBaseNode to_clone)
            where ManagedT : ManagedRalroDexBaseNode
        {
            Object[] parameters = new Object[] { to_clone };
            return (ManagedT)Activator.CreateInstance(typeof(ManagedT), parameters);
        }

        /// <summary>
        /// Picks the wrapper from the managed type value. For example, a Type() equal to 3 matches
        /// the Integer case and yields an IntegerNode around a cloned ManagedRalroDexIntegerNode. A
        /// Base node is wrapped as it is, with no clone.
        /// </summary>
        internal static BaseNode Create(Device device, ManagedRalroDexBaseNode node)
        {
            switch (node.Type())
            {
                // The cast turns each label into a ManagedRalroDexNodeType so it can be compared
                // with node.Type(). A label only matches when the two enums give the same number.
                case (ManagedRalroDexNodeType)NodeType.Base:
                    return new BaseNode(device, node);

                case (ManagedRalroDexNodeType)NodeType.Value:
                    return new ValueNode(device, Clone<ManagedRalroDexValueNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Integer:
                    return new IntegerNode(device, Clone<ManagedRalroDexIntegerNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Boolean:
                    return new BooleanNode(device, Clone<ManagedRalroDexBooleanNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Command:
                    return new CommandNode(device, Clone<ManagedRalroDexCommandNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Float:
                    return new FloatNode(device, Clone<ManagedRalroDexFloatNode>(node));
                case (ManagedRalroDexNodeType)NodeType.String:
                    return new StringNode(device, Clone<ManagedRalroDexStringNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Register:
                    return new RegisterNode(device, Clone<ManagedRalroDexRegisterNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Category:
                    return new CategoryNode(device, Clone<ManagedRalroDexCategoryNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Enumeration:
                    return new EnumerationNode(device, Clone<ManagedRalroDexEnumerationNode>(node));
                case (ManagedRalroDexNodeType)NodeType.EnumEntry:
                    return new EnumEntryNode(device, Clone<ManagedRalroDexEnumEntryNode>(node));
                case (ManagedRalroDexNodeType)NodeType.Port:
                    return new PortNode(device, Clone<ManagedRalroDexPortNode>(node));
            }

            // Reached for Unknown and for any value not listed, so GetNode and GetFeatures can
            // hand out null.
            return null;
        }

        internal BaseNode(Device device, ManagedRalroDexBaseNode node)
        {
            this.m_device = device;
            this.m_node = node;
        }

        public bool GetIsValid()
        {
            return this.m_node.IsValid();
        }

        public bool IsValid
        {
            get
            {
                return this.GetIsValid();
            }
        }

        /// <summary>
        /// Lets callers write if (node) to test for null and validity at once. BaseNode doesn't
        /// overload ==, so node != null is a plain reference check and doesn't call back into these
        /// operators.
        /// </summary>
        public static implicit operator bool(BaseNode node)
        {
            return (node != null) && (node.IsValid);
        }

        /// <summary>
        /// Gives the opposite of the bool conversion: true for a null node or one whose IsValid is
        /// false.
        /// </summary>
        public static bool operator !(BaseNode node)
        {
            return (node == null) || (!node.IsValid);
        }

        /// <summary>
        /// Two wrappers are equal when their managed nodes are equal by that type's Equals, even if
        /// they came from separate GetNode calls. Any object that isn't a BaseNode, including null,
        /// gives false.
        /// </summary>
        public override bool Equals(Object other)
        {
            BaseNode otherNode = other as BaseNode;
            if (otherNode == null)
            {
                return false;
            }
            return m_node.Equals(otherNode.m_node);
        }

        public override int GetHashCode()
        {
            // The hash is taken from the node's name, which is read again on each call.
            return this.m_node.Name().GetHashCode();
        }

        public string Name
        {
            get
            {
                return this.m_node.Name();
            }
        }

        public string DisplayName
        {
            get
            {
                return this.m_node.DisplayName();
            }
        }

        public string ToolTip
        {
            get
            {
                return this.m_node.ToolTip();
            }
        }

        public string Description
        {
            get
            {
                return this.m_node.Description();
            }
        }

        public NodeType Type
        {
            get
            {
                return (NodeType)this.m_node.Type();
            }
        }

        public Access Access
        {
            get
            {
                return (Access)this.m_node.Access();
            }
        }

        public bool IsReadable
        {
            get
            {
                // Only RO and RW count as readable; Unknown, NI, NA and WO give false. For
                // example, Access value 5 (RW) makes both IsReadable and IsWritable true.
                Access access = (Access)this.m_node.Access();
                return (Access.RO == access) || (Access.RW == access);
            }
        }

        public bool IsWritable
        {
            get
            {
                // Only WO and RW count as writable, so an RO node reports readable but not
                // writable.
                Access access = (Access)this.m_node.Access();
                return (Access.WO == access) || (Access.RW == access);
            }
        }

        public bool IgnoreCache
        {
            get
            {
                return this.m_node.IgnoreCache();
            }
            set
            {
                this.m_node.SetIgnoreCache(value);
            }
        }

        /// <summary>
        /// Protected so that subclasses can hand the device to the child wrappers they build.
        /// m_node holds whatever Create passed in, which is the clone for every typed case.
        /// </summary>
        protected Device m_device;
        protected ManagedRalroDexBaseNode m_node;
    }

    /// <summary>
    /// Adds text access that any value node offers. Each subclass keeps its own private typed
    /// m_vNode, so this field and theirs point to the same object but are separate fields.
    /// </summary>
    public class ValueNode : BaseNode
    {
        internal ValueNode(Device device, ManagedRalroDexValueNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public string StringValue
        {
            get
            {
                return this.m_vNode.ValueAsString();
            }
            set
            {
                this.m_vNode.ValueFromString(value);
            }
        }

        private ManagedRalroDexValueNode m_vNode;
    }

    /// <summary>
    /// Minimum, Maximum and Increment are read fresh from the managed node on every call. Setting
    /// Value does not check it against them in this layer.
    /// </summary>
    public class IntegerNode : ValueNode
    {
        internal IntegerNode(Device device, ManagedRalroDexIntegerNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public Int64 Value
        {
            get
            {
                return this.m_vNode.Value();
            }
            set
            {
                this.m_vNode.SetValue(value);
            }
        }

        public Int64 Minimum
        {
            get
            {
                return this.m_vNode.Minimum();
            }
        }

        public Int64 Maximum
        {
            get
            {
                return this.m_vNode.Maximum();
            }
        }

        public Int64 Increment
        {
            get
            {
                return this.m_vNode.Increment();
            }
        }

        private ManagedRalroDexIntegerNode m_vNode;
    }

    /// <summary>
    /// Reads and writes a bool through the typed managed node.
    /// </summary>
    public class BooleanNode : ValueNode
    {
        internal BooleanNode(Device device, ManagedRalroDexBooleanNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public bool Value
        {
            get
            {
                return this.m_vNode.Value();
            }
            set
            {
                this.m_vNode.SetValue(value);
            }
        }

        private ManagedRalroDexBooleanNode m_vNode;
    }

    /// <summary>
    /// Execute forwards straight away and returns nothing to report the outcome.
    /// </summary>
    public class CommandNode : ValueNode
    {
        internal CommandNode(Device device, ManagedRalroDexCommandNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public void Execute()
        {
            this.m_vNode.Execute();
        }

        private ManagedRalroDexCommandNode m_vNode;
    }

    /// <summary>
    /// Same shape as IntegerNode but with double values. Limits are read on each call and not
    /// checked here when Value is set.
    /// </summary>
    public class FloatNode : ValueNode
    {
        internal FloatNode(Device device, ManagedRalroDexFloatNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public double Value
        {
            get
            {
                return this.m_vNode.Value();
            }
            set
            {
                this.m_vNode.SetValue(value);
            }
        }

        public double Minimum
        {
            get
            {
                return this.m_vNode.Minimum();
            }
        }

        public double Maximum
        {
            get
            {
                return this.m_vNode.Maximum();
            }
        }

        public double Increment
        {
            get
            {
                return this.m_vNode.Increment();
            }
        }

        private ManagedRalroDexFloatNode m_vNode;
    }

    public class StringNode : ValueNode
    {
        internal StringNode(Device device, ManagedRalroDexStringNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        public string Value
        {
            get
            {
                return this.m_vNode.Value();
            }
            set
            {
                this.m_vNode.SetValue(value);
            }
        }

        /// <summary>
        /// Read from the managed node on each call. Setting Value does not compare the string's
        /// length with it in this layer.
        /// </summary>
        public Int64 MaxLength
        {
            get
            {
                return this.m_vNode.MaxLength();
            }
        }

        private ManagedRalroDexStringNode m_vNode;
    }

    public class RegisterNode : ValueNode
    {
        internal RegisterNode(Device device, ManagedRalroDexRegisterNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        /// <summary>
        /// Address and Length are both read fresh from the managed node. SetData passes the array
        /// on without comparing its size with Length.
        /// </summary>
        public long Address
        {
            get
            {
                return this.m_vNode.Address();
            }
        }
        public long Length
        {
            get
            {
                return this.m_vNode.Length();
            }
        }

        public byte[] GetData()
        {
            return this.m_vNode.Data();
        }
        public void SetData(byte[] data)
        {
            this.m_vNode.SetData(data);
        }

        private ManagedRalroDexRegisterNode m_vNode;
    }

    public class CategoryNode : ValueNode
    {
        internal CategoryNode(Device device, ManagedRalroDexCategoryNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        /// <summary>
        /// Count and names come from separate calls to the managed node, each made when the
        /// property is read.
        /// </summary>
        public Int64 FeatureCount
        {
            get
            {
                return this.m_vNode.FeatureCount();
            }
        }

        public string[] FeatureNames
        {
            get
            {
                return this.m_vNode.FeatureNames();
            }
        }

        /// <summary>
        /// Each child goes through Create, so each entry gets its typed wrapper and the parent's
        /// device. An entry is null when its type isn't listed in Create. The result has one slot
        /// per feature, so an empty list gives an empty array.
        /// </summary>
        public BaseNode[] GetFeatures()
        {
            ManagedRalroDexBaseNode[] features = this.m_vNode.Features();
            BaseNode[] result = new BaseNode[features.Length];
            for (int i = 0; i < features.Length; i++)
            {
                result[i] = BaseNode.Create(this.m_device, features[i]);
            }
            return result;
        }

        private ManagedRalroDexCategoryNode m_vNode;
    }

    public class EnumerationNode : ValueNode
    {
        internal EnumerationNode(Device device, ManagedRalroDexEnumerationNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        /// <summary>
        /// The current entry can be read or set by value, by name or by symbolic; each setter
        /// forwards as it is.
        /// </summary>
        public Int64 EntryValue
        {
            get
            {
                return this.m_vNode.EntryValue();
            }
            set
            {
                this.m_vNode.SetEntryValue(value);
            }
        }
        public string EntryName
        {
            get
            {
                return this.m_vNode.EntryName();
            }
            set
            {
                this.m_vNode.SetEntryName(value);
            }
        }
        public string EntrySymbolic
        {
            get
            {
                return this.m_vNode.EntrySymbolic();
            }
            set
            {
                this.m_vNode.SetEntrySymbolic(value);
            }
        }

        public Int64 EntryCount
        {
            get
            {
                return this.m_vNode.EntryCount();
            }
        }
        /// <summary>
        /// Each of these arrays is fetched from the managed node on every read.
        /// </summary>
        public Int64[] EntryValues
        {
            get
            {
                return this.m_vNode.EntryValues();
            }
        }
        public string[] EntryNames
        {
            get
            {
                return this.m_vNode.EntryNames();
            }
        }
        public string[] EntrySymbolics
        {
            get
            {
                return this.m_vNode.EntrySymbolics();
            }
        }

        /// <summary>
        /// Builds the wrapper directly, skipping Create and Clone, because the managed call already
        /// returns an entry-typed node.
        /// </summary>
        public EnumEntryNode GetEntry()
        {
            return new EnumEntryNode(this.m_device, this.m_vNode.Entry());
        }
        public EnumEntryNode[] GetEntries()
        {
            // Same direct wrapping as GetEntry, one wrapper per entry; an empty result gives an
            // empty array.
            ManagedRalroDexEnumEntryNode[] entries = this.m_vNode.Entries();
            EnumEntryNode[] result = new EnumEntryNode[entries.Length];
            for (int i = 0; i < entries.Length; i++)
            {
                result[i] = new EnumEntryNode(this.m_device, entries[i]);
            }
            return result;
        }

        private ManagedRalroDexEnumerationNode m_vNode;
    }

    public class EnumEntryNode : ValueNode
    {
        internal EnumEntryNode(Device device, ManagedRalroDexEnumEntryNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        /// <summary>
        /// Value and Symbolic are read-only here; changing the selection goes through the owning
        /// EnumerationNode.
        /// </summary>
        public Int64 Value
        {
            get
            {
                return this.m_vNode.Value();
            }
        }
        public string Symbolic
        {
            get
            {
                return this.m_vNode.Symbolic();
            }
        }

        private ManagedRalroDexEnumEntryNode m_vNode;
    }

    /// <summary>
    /// Derives straight from BaseNode rather than ValueNode, so it has no StringValue and offers
    /// only the base members.
    /// </summary>
    public class PortNode : BaseNode
    {
        internal PortNode(Device device, ManagedRalroDexPortNode node)
            : base(device, node)
        {
            this.m_vNode = node;
        }

        private ManagedRalroDexPortNode m_vNode;
    }
}
