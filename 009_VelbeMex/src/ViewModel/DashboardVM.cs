/*
 * Dashboard and report request shapes. Instance and template creation requests extend
 * DashboardCreationVM with the same five JsonRequired fields, so Newtonsoft.Json rejects either
 * unless name, content, server, company, template, folder and parameters are all present.
 * UpdateDashboardVM has no such check, and the report types below carry no JSON attributes.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace VelbeMex.ViewModel
{
	public class DashboardVM
	{
		/// <summary>
		/// Newtonsoft still matches other casings of these names when reading.
		/// </summary>
		[JsonProperty("id")]
		public long Id { get; set; }

		[JsonProperty("name")]
		public string Name { get; set; }
	}

	public class DashboardInstanceCreationVM:DashboardCreationVM
	{
		/// <summary>
		/// A missing or null serverGuid fails deserialising, and its text must parse as a Guid.
		/// </summary>
		[JsonRequired]
		[JsonProperty("serverGuid")]
		public Guid ServerGuid { get; set; }
		/// <summary>
		/// A missing companyId throws rather than defaulting to 0; templateId and folderId behave
		/// alike.
		/// </summary>
		[JsonRequired]
		[JsonProperty("companyId")]
		public long CompanyId { get; set; }
		[JsonRequired]
		[JsonProperty("templateId")]
		public long TemplateId { get; set; }
		[JsonRequired]
		[JsonProperty("folderId")]
		public long FolderId { get; set; }
		[JsonRequired]
		[JsonProperty("parameters")]
		public string Parameters { get; set; }
	}

	/// <summary>
	/// Same fields and JSON names as the instance request; only the type differs.
	/// </summary>
	public class DashboardTemplateCreationVM : DashboardCreationVM
	{
		[JsonRequired]
		[JsonProperty("serverGuid")]
		public Guid ServerGuid { get; set; }
		[JsonRequired]
		[JsonProperty("companyId")]
		public long CompanyId { get; set; }
		[JsonRequired]
		[JsonProperty("templateId")]
		public long TemplateId { get; set; }
		[JsonRequired]
		[JsonProperty("folderId")]
		public long FolderId { get; set; }
		[JsonRequired]
		[JsonProperty("parameters")]
		public string Parameters { get; set; }
	}

	public class DashboardCreationVM
	{
		/// <summary>
		/// Also applies to both derived requests; writing one out with a null Name throws as well.
		/// </summary>
		[JsonRequired]
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonRequired]
		[JsonProperty("content")]
		public string Content { get; set; }

		/// <summary>
		/// Optional, and named in capitals unlike its neighbours.
		/// </summary>
		[JsonProperty("DashboardGuid")]
		public string DashboardGuid { get; set; }

		/// <summary>
		/// Stays true when isPublish is absent, since only properties present in the JSON are
		/// assigned.
		/// </summary>
		[JsonProperty("isPublish")]
		public bool IsPublish { get; set; } = true;
	}

	/// <summary>
	/// No JsonRequired, so an absent field just stays null.
	/// </summary>
	public class UpdateDashboardVM
	{
		[JsonProperty("name")]
		public string Name { get; set; }
		[JsonProperty("content")]
		public string Content { get; set; }
	}
	public class ReportSchedulerSettingVM
	{
		public long Id { get; set; }

		//Report Name
		public string Name { get; set; }

		//Report Id
		public long ReportId { get; set; }

		//Scheduling info(when to schedule)
		public DateTime Schedule { get; set; }

		//Indicate whether the report schedule is active or not.
		public bool Active { get; set; }

		//The format of the report that will be emailed out(CSV/Excel/PDF)
		public string OutputTemplate { get; set; }
		
		//i.e. Hourly/Daily/Weekly/Monthly
		public long Frequency { get; set; }
		
		//To Customize ReportSchedulerSettingVM
		public string FrequencyValue { get; set; }
		//"Daily":"Every Day(12:00pm)","Weekly":"Every Week(Monday)","Hourly":"Every Hour"
		//"Monthly":"Every Month(10th day)","Monthly":"Every Month(Last day)"
		//And if hourly:1,2,3, ...,24


		//Period: Past Hour / Yesterday / Past one week / Past one month / Past one year
		public long ReportPeriod { get; set; }

		//Recipient email
		public IEnumerable<string> Recipients { get; set; }
		
		public long CompanyId { get; set; }		

	}
	public class DashboardReportInstanceCreationVM
	{
		public string DashboardName { get; set; }
		/// <summary>
		/// ServerGuid is a string here, while the dashboard creation requests use Guid.
		/// </summary>
		public string ServerGuid { get; set; }
		public long CompanyId { get; set; }
		public long TemplateId { get; set; }
		public long FolderId { get; set; }
		public bool IsPublish { get; set; } = true;
	}
	public class DashboardReportTemplateCreationVM
	{
		public string DashboardName { get; set; }
		public string ServerGuid { get; set; }
		public long CompanyId { get; set; }
		public long StorageType { get; set; }
		public string Parameters { get; set; }
		public long ReportType { get; set; }
		public bool IsPublish { get; set; } = true;
	}
}
