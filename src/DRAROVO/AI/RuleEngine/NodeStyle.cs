/*
 * Defines a five-value enumeration whose first member, None, is its default value.
 */
using System.Windows.Forms;


using DRAROVO.AI.RuleEngine;

namespace DRAROVO.AI.RuleEngine
{
    public enum NodeStyle { None, Disease, Link, Symptom, Arrow };
}
