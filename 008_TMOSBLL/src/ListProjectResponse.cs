/*
 * Data shapes for a project-list reply. ListProjectResponse wraps a success flag, a message, a
 * timestamp and a ListProjectData payload. That payload carries a token and the PlatFormProject
 * entries, each with an id, code, name, location and function module. Every class has a
 * parameterless constructor for serializers that create the object first and fill it through
 * setters, plus a constructor that assigns all properties directly.
 */
using System.Collections.Generic;

namespace TMOS_BLL
{
    public class ListProjectResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public ListProjectData Data { get; set; }
        public long Timestamp { get; set; }

        public ListProjectResponse() { }
        public ListProjectResponse(bool success, string message, ListProjectData data, long timestamp)
        {
            Success = success;
            Message = message;
            Data = data;
            Timestamp = timestamp;
        }
    }

    public class ListProjectData
    {
        public string Token { get; set; }
        /// <summary>
        /// Stays null when the parameterless constructor is used and nothing assigns it.
        /// </summary>
        public List<PlatFormProject> Projects { get; set; }

        public ListProjectData()
        {

        }
        public ListProjectData(string token, List<PlatFormProject> projects)
        {
            Token = token;
            Projects = projects;
        }
    }

    public class PlatFormProject
    {
        /// <summary>
        /// 项目ID
        /// </summary>
        public long Id { get; set; }

        public string ProjectCode { get; set; }

        public string ProjectName { get; set; }

        public string ProjectLocation { get; set; }

        public string FunctionModule { get; set; }

        public PlatFormProject() { }

        public PlatFormProject(long id,string projectCode,string projectName,string projectLocation,string functionModule)
        {
            Id = id;
            ProjectCode = projectCode;
            ProjectName = projectName;
            ProjectLocation = projectLocation;
            FunctionModule = functionModule;
        }
    }
}
