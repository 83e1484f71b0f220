/*
 * Checks the native-backed OData wrappers: logging in gives a context flagged as logged on, and
 * disposing each wrapper twice frees its native objects only once.
 */
using B1Script.ODataWrapper;
using OData;
using Xunit;

namespace BackEnd.Tests
{
	public class ODataWrapperTests
	{
		[Fact]
		public unsafe void LogInGivesALoggedOnContext()
		{
			using (var sso = new SSOloginwrapper())
			using (ODataContext context = sso.LogIn())
			{
				Assert.NotNull(context);
				Assert.Equal(1, context.getCurrentODataContext()->loggedOn);
			}
		}

		[Fact]
		public unsafe void DisposingFreesEachNativeObjectOnce()
		{
			int before = NativeHeap.Live;
			var sso = new SSOloginwrapper();
			ODataContext context = sso.LogIn();
			var fresh = new ODataContext();
			var obj = new ODataObj();
			var copy = new ODataObj(obj.getCurrentObj());
			var method = new ODataMethod();
			// The six wrappers created here account for seven live native objects.
			Assert.Equal(before + 7, NativeHeap.Live);

			foreach (System.IDisposable d in new System.IDisposable[] { copy, obj, method, fresh, context, sso })
			{
				d.Dispose();
				// The second Dispose must not free anything again, or Live would drop below
				// before.
				d.Dispose();
			}
			Assert.Equal(before, NativeHeap.Live);
		}
	}
}
