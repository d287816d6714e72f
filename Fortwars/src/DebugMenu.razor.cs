/*
 * An empty panel type with no markup or behavior of its own.
 */
using Sandbox;
using Sandbox.UI;

namespace Fortwars;

public class DebugMenu : Panel
{

}
