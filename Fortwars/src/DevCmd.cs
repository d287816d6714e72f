/*
 * Marks properties and methods so generated wrappers route their sets and calls through a cheat
 * permission check on the local connection.
 */
namespace Fortwars;

[CodeGenerator( CodeGeneratorFlags.WrapPropertySet | CodeGeneratorFlags.Instance, "Fortwars.DevVarAttribute.OnVarSet" )]
[CodeGenerator( CodeGeneratorFlags.WrapPropertyGet | CodeGeneratorFlags.Instance, "Fortwars.DevVarAttribute.OnVarGet" )]
[AttributeUsage( AttributeTargets.Property )]
public class DevVarAttribute : Attribute
{
	public static void OnVarSet<T>( WrappedPropertySet<T> p )
	{
		// Only permitted users get the value stored; otherwise the setter is skipped and the
		// property keeps its old value.
		if ( SpecialUserRegistry.CanCheat( Connection.Local ) )
		{
			p.Setter( p.Value );
			return;
		}

		Log.Error( "You do not have permission to use cheats in this server." );
	}

	public static T OnVarGet<T>( WrappedPropertyGet<T> p )
	{
		// Reads pass straight through with no check.
		return p.Value;
	}
}

[CodeGenerator( CodeGeneratorFlags.WrapMethod | CodeGeneratorFlags.Instance, "Fortwars.DevCmdAttribute.OnDevCmd" )]
[AttributeUsage( AttributeTargets.Method )]
public class DevCmdAttribute : Attribute
{
	public static void OnDevCmd( WrappedMethod m, params object[] args )
	{
		SpecialUserRegistry.TryCheat( Connection.Local, () => m.Resume() );
	}
}
