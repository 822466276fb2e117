/*
 * Remote service bound to the "employees" endpoint. Its one call, getPrototypeInfos, takes no
 * arguments and is typed to EmployeePrototypeInfos. GetPrototypeInfos fills a fresh message with
 * that call and queues it rather than sending it at once.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Employees
{
	public class EmployeeService : BaseService
	{
		public UpJsonCall<EmployeePrototypeInfos> getPrototypeInfos;

		public EmployeeService(IRemoteServices remoting)
			: base(remoting, "employees")
		{
			this.getPrototypeInfos = new UpJsonCall<EmployeePrototypeInfos>(this, "getPrototypeInfos");
		}

		public void GetPrototypeInfos()
		{
			WebMessage wm = base.RemoteServices.CreateMessage();
			this.getPrototypeInfos.PrepareMessage(wm, new object[0]);

			base.RemoteServices.QueueMessage(this.getPrototypeInfos, wm);
		}
	}
}
