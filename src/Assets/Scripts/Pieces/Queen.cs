using UnityEngine;

public class Queen : Piece{

	public Queen(){}

	protected override void Start () {
		base.Start ();
	}
	
	public override void Init()
	{
		// The type is set before base.Init, so it is already in place while the base
		// initialisation runs.
		type = E_PieceType.Queen;
		base.Init ();
	}
	
	//choose a tile for this piece to occupy at beginning of game
	protected override void AssignInitialTile()
	{
			// The starting tile is chosen by the GameObject name and the army. A piece named
			// neither "Queen1" nor "Queen2" keeps whatever tile it already held when
			// base.AssignInitialTile runs.
			if(this.name=="Queen1")
			{
				if(army==E_Army.White)
				{
					tile = gameInfo.GetTile("i2");
				}
				else if(army==E_Army.Black)
				{
					tile = gameInfo.GetTile("q22");
				}
				else
				{
					// Every army other than White and Black lands here.
					tile = gameInfo.GetTile("c24");
				}
			}
			else if(this.name=="Queen2")
			{
				if(army==E_Army.White)
				{
					tile = gameInfo.GetTile("k2");
				}
				else if(army==E_Army.Black)
				{
					tile = gameInfo.GetTile("p25");
				}
				else
				{
					tile = gameInfo.GetTile("b21");
				}
			}
		
		// This runs after the tile is chosen, so the base works with the tile assigned above.
		base.AssignInitialTile ();
		
	}

	protected override void Update () {
		base.Update ();
	}

	//figure out which tiles the players can move this piece to
	public override void ComputeValidMoves()
	{
		// Tile names hold the column letter at index 4 and the row number from index 5 on. For
		// example, four leading characters then "h10" give column 'h' and row 10. int.Parse throws
		// a FormatException if the rest of the name is not a number.
		char letterColumn = tile.name[4];//get letter position
		
		// The row is also kept as text, and the same-row scans below reuse it as is.
		string numRow = tile.name.Substring(5);//get number row
		int currRow = int.Parse(numRow);

		
		Tile neighbor;

		// The column letter as its character code, so a column can be stepped by adding to or
		// subtracting from it.
		int letterColumnAscii =  letterColumn;
		
		// Clear this flag before each ray. If it were left set from the previous ray, empty tiles
		// on the new ray would not be added as moves.
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares above this piece whose rows end in the same digit as this one
		for(int row = currRow+2; row <29; row+=2)
		{
			// Vertical moves step two rows at a time. From row 10 this visits rows 12, 14 and on
			// up to 28.
			neighbor = gameInfo.GetTile(""+letterColumn+row);
			// Unity's bool conversion is false for a missing or destroyed tile. That ends the ray,
			// and several rays below rely on it as their only stop.
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						// An enemy piece that is not a king is a capture, but it still blocks the
						// ray. Past it the scan goes on only in x-ray mode.
						AddValidMove(neighbor);					
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							// The ray ends at an enemy king. No tile behind it is added as a move
							// or scanned in x-ray mode.
							break;
						}
					}
					else
					{							
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							// A friendly piece blocks the ray. These three checks measure a radius
							// of 2 from that friendly piece's tile, not from this queen. They are
							// independent, so one tile near two kings flags this queen for both.
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
						
					}
					
					// After the first piece on a ray is handled, the scan stops if this queen is
					// already flagged as dangerous to a king. Otherwise it switches to x-ray mode
					// and goes on past that piece. Every ray below ends the same way.
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}	
					else
					{
						break;
					}
				}
				else
				{					
					// In x-ray mode no moves are added. The scan only looks for a king behind the
					// first blocking piece, and it stops at the second piece it meets, whatever
					// that piece is.
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
		
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares below this piece whose rows end in the same digit as this one
		for(int row = currRow-2; row >0; row-=2)
		{
			// Same column going down in two-row steps. From row 10 this visits rows 8, 6, 4 and 2,
			// and the row > 0 bound stops it before zero.
			neighbor = gameInfo.GetTile(""+letterColumn+row);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}	
					else
					{
						break;
					}
					
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}			
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares diagonally up and to the right of this piece
		for(int letterAscii=letterColumnAscii+1, numRowForDiagonals=currRow+1; letterAscii<115&&numRowForDiagonals<29; letterAscii++, numRowForDiagonals++)
		{
			// One column and one row per step. From h10 this visits i11, j12, k13 and so on, until
			// column 's' (code 115), row 29 or a missing tile.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares diagonally up and to the left of this piece
		for(int letterAscii=letterColumnAscii-1, numRowForDiagonals=currRow+1; letterAscii<115&&numRowForDiagonals<29; letterAscii--, numRowForDiagonals++)
		{
			// The column letter decreases here, so the letterAscii < 115 bound always holds. Only
			// row 29 or a missing tile ends the ray. From h10 this visits g11, f12, e13.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
			
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares diagonally down and to the right of this piece
		for(int letterAscii=letterColumnAscii+1, numRowForDiagonals=currRow-1; letterAscii<115&&numRowForDiagonals<29; letterAscii++, numRowForDiagonals--)
		{
			// The row decreases, so the row < 29 bound always holds. Only column 's' or a missing
			// tile ends the ray. From h10 this visits i9, j8, k7.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares diagonally down and to the left of this piece
		for(int letterAscii=letterColumnAscii-1, numRowForDiagonals=currRow-1; letterAscii<115&&numRowForDiagonals<29; letterAscii--, numRowForDiagonals--)
		{
			// Column and row both decrease, so neither bound in the loop header can fail. Only a
			// missing tile ends the ray. From h10 this visits g9, f8, e7.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		
		//get all squares up and to the right of this piece, three rows per column
		for(int letterAscii=letterColumnAscii+1, numRowForDiagonals=currRow+3; letterAscii<115&&numRowForDiagonals<29; letterAscii++, numRowForDiagonals+=3)
		{
			// One column and three rows per step. From h10 this visits i13, j16, k19, l22, m25 and
			// n28, and the next row, 31, fails the bound.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
			
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares up and to the left of this piece, three rows per column
		for(int letterAscii=letterColumnAscii-1, numRowForDiagonals=currRow+3; letterAscii<115&&numRowForDiagonals<29; letterAscii--, numRowForDiagonals+=3)
		{
			
			// One column left and three rows up per step. From h10 this visits g13, f16, e19. Only
			// row 29 or a missing tile stops it.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
		
			
		}
		
		justCheckingForPotentialThreatToKings = false;
		
		//get all squares down and to the right of this piece, three rows per column
		for(int letterAscii=letterColumnAscii+1, numRowForDiagonals=currRow-3; letterAscii<115&&numRowForDiagonals<29; letterAscii++, numRowForDiagonals-=3)
		{
			// One column right and three rows down per step. From h10 this visits i7, j4 and k1,
			// and the next row is -2. Only column 's' or a missing tile stops it.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
											
		}
		
		justCheckingForPotentialThreatToKings = false;

		//get all squares down and to the left of this piece, three rows per column
		for(int letterAscii=letterColumnAscii-1, numRowForDiagonals=currRow-3; letterAscii<115&&numRowForDiagonals<29; letterAscii--, numRowForDiagonals-=3)
		{
			
			// One column left and three rows down per step. From h10 this visits g7, f4 and e1.
			// Neither header bound can fail, so a missing tile must end the ray.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRowForDiagonals);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}
		
			
		}
		
		
		justCheckingForPotentialThreatToKings = false;
		//now get all the squares in the same number row to the right
		for(int letterAscii=letterColumnAscii+2; letterAscii<115; letterAscii+=2)
		{
			// Same row, two columns per step. From h10 this visits j10, l10, n10, p10 and r10, and
			// letterAscii < 115 stops it after 'r'.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRow);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}						
		}
		
		justCheckingForPotentialThreatToKings = false;
		//now get all the squares in the same number row to the left
		for(int letterAscii=letterColumnAscii-2; letterAscii<115; letterAscii-=2)
		{
			// Leftward along the row. From h10 this visits f10, d10 and b10. The < 115 bound never
			// fails here, so a missing tile ends the ray.
			neighbor = gameInfo.GetTile(""+(char)letterAscii+numRow);
			if(!neighbor)
			break;
			
			if(!neighbor.piece && !justCheckingForPotentialThreatToKings)
			{
				AddValidMove(neighbor);				
			}
			else if(neighbor.piece)
			{
				if(!justCheckingForPotentialThreatToKings)
				{
					if(neighbor.piece.army!=this.army)
					{
						AddValidMove(neighbor);
						
						//if this piece is a king
						if(neighbor.piece.name=="King")
						{
							//flag as potentially dangerous for the king that is being threatened
							this.FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
							break;
						}
					}
					else
					{						
						//add this piece to the list of pieces to watch for a checkmate situation
						piecesToWatch.Add(neighbor.piece);
						
						//add as potential move
						this.AddPotentialAttackMove(neighbor);
						
						//check to see if this piece is within range of any of the 3 kings
						if(neighbor.IsPieceWithinRadius(this.gameInfo.whiteKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.White);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.blackKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Black);
						}
						
						if(neighbor.IsPieceWithinRadius(this.gameInfo.greyKing,2))
						{
							FlagAsPotentiallyDangerousForKing(E_Army.Grey);
						}
						
						//if this friendly piece is not a king
						if(neighbor.piece.type!=E_PieceType.King)
						{
							//count it as protected
							protectedPieces+=neighbor.piece.GetPosessionScore() ;					
						}
						
					}
					
					if(!this.IsAlreadyPotentiallyDangerousForKings())
					{
						justCheckingForPotentialThreatToKings = true;
					}
					else
					{
						break;
					}
				}
				else
				{					
					if(neighbor.piece.name=="King")
					{
						FlagAsPotentiallyDangerousForKing(neighbor.piece.army);
					}
					
					break;
				}
			}			
		}
		

	}	

	//the typical value ACCORDING TO POPULAR CHESS CONVENTION/////
	public override int GetPosessionScore()
	{
		// This is the score the scans above add to protectedPieces when a ray reaches a friendly
		// queen.
		return 9;
	}

}
