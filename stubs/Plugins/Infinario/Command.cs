// Stand-in for the Infinario analytics SDK: a command that builds the payload of one API call.
namespace Infinario
{
	public interface Command
	{
		object Execute();
	}
}
