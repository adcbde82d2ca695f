using System;
using SylaVo.DataAccess.Models.Data;

namespace SylaVo.DataAccess.Models.Entities {
    /// <summary>
    /// NodeEntity is an abstract class central to the use of IComparable interface in the logic of the
    /// lower layers, beginning with this layer up into the business and controller layers. (See SylaVo.BusinessLogic as well)
    /// The *Data models implement the INodeData interface while all entities descend from NodeEntity classes. The inclusion
    /// of the constructors in these entity classes allows for easy conversion / mapping from data models to entity classes.
    /// </summary>
    public abstract class NodeEntity : IComparable {
        protected NodeEntity(INodeData nodeData) {
            Id = nodeData.Id;
        }

        public int Id { get; }

        public static bool operator ==(NodeEntity left, NodeEntity right) {
            // The null check comes first so Equals is never called on a null left operand.
            if (left is null) {
                return right is null;
            }

            return left.Equals(right);
        }

        public static bool operator !=(NodeEntity left, NodeEntity right) => !(left == right);

        /// <summary>
        /// Null orders before every non-null entity and two nulls count as equal, so these four
        /// operators agree with CompareTo, which returns 1 when its argument is null.
        /// </summary>
        public static bool operator <(NodeEntity left, NodeEntity right) => left is null ? !(right is null) : left.CompareTo(right) < 0;

        public static bool operator <=(NodeEntity left, NodeEntity right) => left is null || left.CompareTo(right) <= 0;

        public static bool operator >(NodeEntity left, NodeEntity right) => !(left is null) && left.CompareTo(right) > 0;

        public static bool operator >=(NodeEntity left, NodeEntity right) => left is null ? right is null : left.CompareTo(right) >= 0;

        /// <summary>
        /// Establishes a standard comparison between instances of type NodeEntity, the purpose of this is to
        /// allow comparison of data nodes and their parents/children for establish control flow in the logic of
        /// data communication between the layers of this app.
        /// </summary>
        /// <param name="obj">The object to compare with; must be a NodeEntity or null.</param>
        /// <returns>
        /// -1 if this Id is lower, 0 if the Ids are equal, 1 if this Id is higher or obj is null.
        /// </returns>
        public int CompareTo(object obj) {
            // Starts at 1, so a null argument sorts this entity after it. For example, Id 3
            // against Id 7 gives -1.
            var result = 1;
            if (obj != null) {
                if (!(obj is NodeEntity entity)) {
                    throw new ArgumentException("Must be a NodeEntity", nameof(obj));
                }

                if (Id == entity.Id) {
                    result = 0;
                }
                else if (Id < entity.Id) {
                    result = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Only Id is compared, so entities of different subclasses with the same Id are equal.
        /// </summary>
        public override bool Equals(object obj) {
            return obj is NodeEntity nodeEntity && nodeEntity.Id.Equals(Id);
        }

        /// <summary>
        /// Hashes Id alone to stay consistent with Equals; Id is get-only, so the hash never
        /// changes after construction.
        /// </summary>
        public override int GetHashCode() {
            return Id.GetHashCode();
        }
    }
}
