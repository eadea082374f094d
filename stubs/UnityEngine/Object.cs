// Stands in for Unity engine.
namespace UnityEngine { public class Object {} }
