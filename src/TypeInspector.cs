/*
 * Turns a sample object into a tree of TypeInspectionData nodes for its public instance properties
 * and array elements, keyed at each level by member name or by a subscript such as "[0,1]".
 * GetTypePath walks the object depth-first with an explicit stack of (value, dotted path) pairs.
 * For each new node it asks GetInspectionData to resolve the parent from the path. That parent is
 * already in the tree because a value is pushed only after its node is stored. Primitive values
 * and values that repeat an ancestor are not expanded, so reference cycles end.
 */
using ElviLor.Enc.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ElviLor.Enc.Net
{
    public static class TypeInspector
    {
        const BindingFlags publicInstance = BindingFlags.Instance | BindingFlags.Public;

        #region 계층적 트리 생성 및 반환 로직
        /// <summary>
        /// Follows a dotted path through dataSet and nested Childrens and returns the node holding
        /// its last segment, with depth counting the dots passed. For "A.B.C" it finds A at the
        /// root and B among A's children, then returns B at depth 2 with Result true. A dotless
        /// path with no prev is looked up in dataSet itself, and when it is missing Result is
        /// false. A missing segment on the way also gives Result false.
        /// </summary>
        static InspectionParent GetInspectionData(
            Dictionary<string, TypeInspectionData> dataSet,
            string propertyName,
            TypeInspectionData? prev,
            int depth)
        {
            int at = propertyName.IndexOf('.');

            if(at == -1) // 마지막 태그까지 왔으면 타입 정보를 찾아 반환한다.
            {
                if (prev != null)
                    return new InspectionParent(depth, prev, true);

                if (dataSet.TryGetValue(propertyName, out var data))
                    return new InspectionParent(depth, data, true);
                else return new InspectionParent(depth, null, false);
            }
            else
            {
                if(dataSet.TryGetValue(propertyName.Substring(0,at), out var data))
                    return GetInspectionData(
                       data.Childrens,
                       propertyName.Substring(at + 1,propertyName.Length - at - 1),
                       data,
                       depth+1);
                else
                    return new InspectionParent(depth, null, false);  
            }
        }
        #endregion // 계층적 트리 생성 및 반환 로직

        #region GetTypePath
        public static Dictionary<string, TypeInspectionData> GetTypePath(object sample)
        {
            var results = new Dictionary<string, TypeInspectionData>();
            // A null sample yields an empty tree.
            if (sample == null)  return results;

            var stack = new Stack<(object? obj, string path)>();
            // The root object gets an empty path, so its members are keyed by bare name.
            stack.Push((sample, ""));  // 시작 객체

            while (stack.Count > 0)
            {
                var (obj, parentPath) = stack.Pop();

                if (obj == null) continue;

                // 1. 배열인 경우
                if (obj is Array arr)
                {
                    Type elemType = arr.GetType().GetElementType();

                    // Each index set becomes a subscript segment: indices 1 and 2 give "[1,2]",
                    // nested as "Items.[1,2]" under a member path.
                    foreach (var indices in arr.Indices())
                    {
                        string subscript = $"[{string.Join(",", indices)}]";
                        string currentPath = string.IsNullOrEmpty(parentPath) ? subscript : $"{parentPath}.{subscript}";

                        // TargetType is the array's own type, while PropertyType is its element
                        // type.
                        TypeInspectionData elementData = new TypeInspectionData
                        {
                            TargetType = obj.GetType(),
                            IsPrimitive = elemType.CheckPrimitive(true),
                            PropertyType = elemType,
                            PropertyPath = currentPath,
                            Indices = indices,
                            Value = arr.GetValue(indices),
                        };

                        var parent = GetInspectionData(results, currentPath, null, 0);

                        if (parent != null && parent.Result && parent.Value != null)
                        {
                            elementData.SetParent(parent.Value);
                            parent.Value.Childrens[subscript] = elementData;
                        }
                        else
                        {
                            // Elements of a root-level array are stored at the root under their
                            // subscript.
                            results[subscript] = elementData;
                        }

                        // Only non-primitive elements are pushed, so primitive elements become
                        // leaves, and so does an element that refers back to an ancestor.
                        if (elementData.IsPrimitive == false && !IsAncestorValue(elementData, sample))
                        {
                            stack.Push((elementData.Value, currentPath));
                        }
                    }
                }
                // 2. 일반 객체인 경우
                else
                {
                    Type t = obj.GetType();
                    if (t.IsArray) t = t.GetElementType()!;
                    if (t == null) continue;

                    foreach (var member in t.GetPropertyMembers(publicInstance, true))
                    {
                        Type memberType = member.GetActualType();
                        string memberPath = string.IsNullOrEmpty(parentPath) ? member.Name : $"{parentPath}.{member.Name}";

                        bool isPrimitive = memberType.CheckPrimitive(true);

                        TypeInspectionData memberData = new TypeInspectionData
                        {
                            TargetType = obj.GetType(),
                            IsPrimitive = isPrimitive,
                            PropertyType = memberType,
                            PropertyPath = memberPath,
                            Value = member.GetValue(obj),
                        };

                        // Resolves to the node for parentPath; at the root level this lookup finds
                        // nothing, so the member is stored under its name at the root.
                        var parent = GetInspectionData(results, memberPath, null, 0);

                        if (parent != null && parent.Result && parent.Value != null)
                        {
                            memberData.SetParent(parent.Value);
                            parent.Value.Childrens[member.Name] = memberData;
                        }
                        else
                        {
                            results[member.Name] = memberData;
                        }

                        // Pushing with memberPath lets the children's lookups resolve back to
                        // memberData; a null value is also pushed but is skipped when popped.
                        if (isPrimitive == false && !IsAncestorValue(memberData, sample))
                        {
                            stack.Push((memberData.Value, memberPath));
                        }
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// True when the node's value is the sample or one of its parents' values, so walking it
        /// again would follow a reference cycle forever.
        /// </summary>
        static bool IsAncestorValue(TypeInspectionData data, object sample)
        {
            // Compares by reference while walking up the Parent links, so distinct but equal
            // objects are still expanded; a node whose value is its grandparent's object returns
            // true.
            for (var parent = data.Parent; parent != null; parent = parent.Parent)
            {
                if (ReferenceEquals(parent.Value, data.Value)) return true;
            }
            // The sample is checked last because top-level nodes have no parent pointing at it.
            return ReferenceEquals(sample, data.Value);
        }
        #endregion // GetTypePath
    }

}
