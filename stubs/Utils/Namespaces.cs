// Stands in for the two namespaces of the outside utility library that some src/ files import
// with `using` but take nothing from. Declaring them is all those imports need.
namespace CodeMonkey {
}

namespace CodeMonkey.Utils {
}
