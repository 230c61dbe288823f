/*
 * Awake disables this component. BuildCrowd places one camera flash object per seat: for each
 * stand and each of its seating blocks, it fills a grid of n_rows × n_cols seats, repeating the
 * grid repetitions + 1 times.
 */
using System;
using UnityEngine;

public class CrowdGenerator : MonoBehaviour {
	[Serializable]
	public class SeatingBlock {
		public string id;
		public int n_rows, n_cols;
		public Vector3 start_point, offset_cols, offset_rows;
		public int repetitions;
		public Vector3 start_point_offset;
	}

	[Serializable]
	public class Stand {
		public string id;
		public SeatingBlock[] blocks;
	}

	public Stand[] m_stands;
	public GameObject m_camera_flash;

	private void BuildCrowd() {
		foreach (Stand stand in this.m_stands) {
			foreach (SeatingBlock block in stand.blocks) {
				Vector3 col_start_position = block.start_point;
				Vector3 col_offset = block.offset_cols;
				Vector3 row_offset = block.offset_rows;

				// The extra pass means repetitions = 0 still builds one grid, and each pass starts
				// start_point_offset further along.
				for (int repetitions = block.repetitions + 1; repetitions > 0; --repetitions) {
					Vector3 start_position = col_start_position;
					for (int row = block.n_rows; row > 0; --row) {
						for (int col = block.n_cols; col > 0; --col) {
							GameObject flash = GameObject.Instantiate(this.m_camera_flash);
							flash.transform.position = start_position;
							start_position += col_offset;
						}
						// This undoes the column steps and moves down one row. With 3 columns, a
						// column offset of (1,0,0) and a row offset of (0,0,1), the row ends at
						// start + (3,0,0), and adding (0,0,1) − (3,0,0) lands at start + (0,0,1).
						start_position += row_offset - col_offset * block.n_cols;
					}
					col_start_position += block.start_point_offset;
				}
			}
		}
	}

	private void Awake() {
		this.enabled = false;
	}
}
